/*
 * User control for one feature row: an icon, a title, a description text and a trial feature
 * state, plus a check-mark brush and optional styles for the title, text and state parts, all as
 * dependency properties its XAML binds to. The XAML's root element gets the control itself as data
 * context, so those bindings read the control's properties, while the control keeps the data
 * context inherited from its parent, so bindings set on a FeatureControl in outer XAML still
 * resolve against the outer data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MinoDor.Model.Enums;

namespace MinoDor.View.Controls
{
    /// <summary>
    /// Interaction logic for FeatureControl.xaml
    /// </summary>
    [StyleTypedProperty(Property = "TextStyle", StyleTargetType = typeof(TextBlock))]
    [StyleTypedProperty(Property = "TitleStyle", StyleTargetType = typeof(TextBlock))]
    [StyleTypedProperty(Property = "FeatureStateStyle", StyleTargetType = typeof(ContentControl))]
    public partial class FeatureControl : UserControl
    {
        /// <summary>
        /// Defaults to the shared Brushes.Green instance.
        /// </summary>
        public static readonly DependencyProperty CheckMarkBrushProperty =
            DependencyProperty.Register(
                nameof(CheckMarkBrush),
                typeof(Brush),
                typeof(FeatureControl),
                new UIPropertyMetadata(Brushes.Green));

        /// <summary>
        /// Typed as object, so any value or element can be given as the icon.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                nameof(Icon),
                typeof(object),
                typeof(FeatureControl));

        /// <summary>
        /// A row with no State set reports TrialFeatureState.None.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(
                nameof(State),
                typeof(TrialFeatureState),
                typeof(FeatureControl),
                new PropertyMetadata(defaultValue: TrialFeatureState.None));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(FeatureControl));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title),
                typeof(string),
                typeof(FeatureControl));

        /// <summary>
        /// These three style properties have no metadata, so they default to null.
        /// </summary>
        public static readonly DependencyProperty FeatureStateStyleProperty =
            DependencyProperty.Register(
                nameof(FeatureStateStyle),
                typeof(Style),
                typeof(FeatureControl));

        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register(
                nameof(TextStyle),
                typeof(Style),
                typeof(FeatureControl));

        public static readonly DependencyProperty TitleStyleProperty =
            DependencyProperty.Register(
                nameof(TitleStyle),
                typeof(Style),
                typeof(FeatureControl));

        public Brush CheckMarkBrush
        {
            get => (Brush)GetValue(CheckMarkBrushProperty);
            set => SetValue(CheckMarkBrushProperty, value);
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public TrialFeatureState State
        {
            get => (TrialFeatureState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        // Styles
        public Style FeatureStateStyle
        {
            get => (Style)GetValue(FeatureStateStyleProperty);
            set => SetValue(FeatureStateStyleProperty, value);
        }

        public Style TextStyle
        {
            get => (Style)GetValue(TextStyleProperty);
            set => SetValue(TextStyleProperty, value);
        }

        public Style TitleStyle
        {
            get => (Style)GetValue(TitleStyleProperty);
            set => SetValue(TitleStyleProperty, value);
        }

        public FeatureControl()
        {
            // InitializeComponent loads the XAML and fills Content, so it must run first; the cast
            // that follows requires that content to be a FrameworkElement, and setting DataContext
            // on it rather than on this control is what keeps the outer data context intact.
            InitializeComponent();

            ((FrameworkElement)Content).DataContext = this;
        }
    }
}
