/*
 * Image control painted with the BackgroundBrush dependency property, which is orange by default
 * and can be set or bound per instance.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace MinoDor.Resources.Images.xaml
{
    /// <summary>
    /// Interaction logic for DiscountBackground.xaml
    /// </summary>
    public partial class DiscountBackground : UserControl
    {
        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(DiscountBackground), new UIPropertyMetadata(Brushes.Orange));

        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }
        /// <summary>
        /// The control makes itself the DataContext of its root content so the XAML's bindings find
        /// BackgroundBrush. The content must be a FrameworkElement after InitializeComponent.
        /// </summary>
        public DiscountBackground()
        {
            InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }
    }
}
