/*
 * Lookless control that shows the application's subscription edition and takes its look from a
 * default style keyed to its own type. It copies PrinoTiaFacade.ApplicationType into a
 * read-only dependency property when built and on every ApplicationTypeChanged event, so the
 * template can switch between the active and inactive glyph templates and styles. It also offers a
 * login command that restarts the application into registration, and a settings command that
 * callers set for the template to bind to.
 */
using AlbeLix.Commands;
using AlbeLix.Models.Enums;
using PrinoTia;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MinoDor.Helpers;

namespace MinoDor.View.Controls
{
    [StyleTypedProperty(Property = "ActiveGlyph", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "InactiveGlyph", StyleTargetType = typeof(ContentControl))]
    public sealed class SubscriptionStatusIndicator : Control
    {
        public static readonly DependencyProperty LoginButtonDockProperty =
            DependencyProperty.Register(
                nameof(LoginButtonDock),
                typeof(Dock),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(Dock.Right));

        public static readonly DependencyProperty ActiveGlyphProperty =
            DependencyProperty.Register(
                nameof(ActiveGlyph),
                typeof(DataTemplate),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(null));

        /// <summary>
        /// Null in metadata, but the constructor sets both glyph styles as local values, which
        /// outrank Style setters, so only a local value or binding on the instance can replace
        /// them.
        /// </summary>
        public static readonly DependencyProperty ActiveGlyphStyleProperty =
            DependencyProperty.Register(
                nameof(ActiveGlyphStyle),
                typeof(Style),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(null));

        public static readonly DependencyProperty InactiveGlyphProperty =
            DependencyProperty.Register(
                nameof(InactiveGlyph),
                typeof(DataTemplate),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(null));

        public static readonly DependencyProperty InactiveGlyphStyleProperty =
            DependencyProperty.Register(
                nameof(InactiveGlyphStyle),
                typeof(Style),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(null));

        /// <summary>
        /// The key stays private so only this class can write ApplicationType; everyone else reads
        /// it through ApplicationTypeProperty.
        /// </summary>
        private static readonly DependencyPropertyKey _applicationTypePropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(ApplicationType),
                typeof(ApplicationType),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(ApplicationType.None));

        public static readonly DependencyProperty ApplicationTypeProperty =
            _applicationTypePropertyKey.DependencyProperty;

        public static readonly DependencyProperty GoToSubscriptionSettingsCommandProperty =
            DependencyProperty.Register(
                nameof(GoToSubscriptionSettingsCommand),
                typeof(ICommand),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(null));

        public static readonly DependencyProperty GoToSubscriptionSettingsCommandParameterProperty =
            DependencyProperty.Register(
                nameof(GoToSubscriptionSettingsCommandParameter),
                typeof(object),
                typeof(SubscriptionStatusIndicator),
                new PropertyMetadata(null));

        /// <summary>
        /// Makes WPF look up the default style by this type; without such a style in the theme
        /// resources the control has no template and shows nothing.
        /// </summary>
        static SubscriptionStatusIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubscriptionStatusIndicator), new FrameworkPropertyMetadata(typeof(SubscriptionStatusIndicator)));
        }

        public Dock LoginButtonDock
        {
            get => (Dock)GetValue(LoginButtonDockProperty);
            set => SetValue(LoginButtonDockProperty, value);
        }

        public DataTemplate ActiveGlyph
        {
            get => (DataTemplate)GetValue(ActiveGlyphProperty);
            set => SetValue(ActiveGlyphProperty, value);
        }

        public Style ActiveGlyphStyle
        {
            get => (Style)GetValue(ActiveGlyphStyleProperty);
            set => SetValue(ActiveGlyphStyleProperty, value);
        }

        public DataTemplate InactiveGlyph
        {
            get => (DataTemplate)GetValue(InactiveGlyphProperty);
            set => SetValue(InactiveGlyphProperty, value);
        }

        public Style InactiveGlyphStyle
        {
            get => (Style)GetValue(InactiveGlyphStyleProperty);
            set => SetValue(InactiveGlyphStyleProperty, value);
        }

        public ApplicationType ApplicationType
        {
            get => (ApplicationType)GetValue(ApplicationTypeProperty);
            private set => SetValue(_applicationTypePropertyKey, value);
        }

        public ICommand GoToSubscriptionSettingsCommand
        {
            get => (ICommand)GetValue(GoToSubscriptionSettingsCommandProperty);
            set => SetValue(GoToSubscriptionSettingsCommandProperty, value);
        }

        public object GoToSubscriptionSettingsCommandParameter
        {
            get => GetValue(GoToSubscriptionSettingsCommandParameterProperty);
            set => SetValue(GoToSubscriptionSettingsCommandParameterProperty, value);
        }

        /// <summary>
        /// Created once in the constructor and not a dependency property, so it cannot be replaced
        /// from XAML.
        /// </summary>
        public ICommand LoginCommand { get; }

        public SubscriptionStatusIndicator()
        {
            // Application.Current is null when no WPF Application is running, and TryFindResource
            // returns null for a missing key; either way the style stays null.
            ActiveGlyphStyle = Application.Current?.TryFindResource("BaseButtonGlyphStyle") as Style;
            InactiveGlyphStyle = Application.Current?.TryFindResource("BaseButtonGlyphStyle") as Style;
            ApplicationType = PrinoTiaFacade.ApplicationType;

            // Subscribes to a static event and rereads the facade's current value instead of using
            // the event arguments.
            PrinoTiaFacade.ApplicationTypeChanged += (s, e) => 
            {
                ApplicationType = PrinoTiaFacade.ApplicationType;
            };

            // The command ignores its parameter and passes null to the restart helper; it can run
            // only while the mirrored ApplicationType is not Premium.
            LoginCommand = new RelayCommand(async _ => await RestartWithRegistrationHelper.RestartApplicationAndShowRegistration(null), _ => ApplicationType != ApplicationType.Premium);
        }
    }
}
