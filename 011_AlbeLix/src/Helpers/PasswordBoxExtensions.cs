using System.Windows;
using System.Windows.Controls;

namespace AlbeLix.Helpers
{
    /// <summary>
    /// Provides extension methods to enhance password input controls, such as WPF PasswordBox.
    /// </summary>
    /// <remarks>These extensions are designed to improve password input experience and integration with data
    /// binding scenarios, for example by enabling password retrieval and updates through XAML bindings that the WPF
    /// PasswordBox control does not natively support. Use these methods to facilitate secure and user-friendly password
    /// handling in your application's UI layer.</remarks>
    public static class PasswordBoxExtensions
    {
        /// <summary>
        /// The attached property holds the password as a plain string because PasswordBox.Password
        /// itself is not a dependency property and cannot be bound.
        /// </summary>
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached(
                                                "BoundPassword",
                                                typeof(string),
                                                typeof(PasswordBoxExtensions),
                                                new PropertyMetadata(
                                                                     string.Empty,
                                                                     OnBoundPasswordChanged));

        public static string GetBoundPassword( DependencyObject d )
        {
            return (string)d.GetValue( BoundPassword );
        }

        public static void SetBoundPassword( DependencyObject d, string value )
        {
            d.SetValue( BoundPassword, value );
        }

        private static void OnBoundPasswordChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            if( d is not PasswordBox pb )
                return;

            // The handler is detached while writing Password so that this write does not raise
            // PasswordChanged and push the same value back.
            pb.PasswordChanged -= PasswordBox_PasswordChanged;
            var newPassword = (string)e.NewValue;

            // Assigning Password resets the caret, so it is written only when the value really
            // differs.
            if( pb.Password != newPassword )
            {
                pb.Password = newPassword;
            }

            // Removing and re-adding keeps at most one subscription per box, even though this runs
            // on every change; the handler is only attached after the property changes once, e.g.
            // from its default.
            pb.PasswordChanged += PasswordBox_PasswordChanged;
        }

        private static void PasswordBox_PasswordChanged( object sender, RoutedEventArgs e )
        {
            if( sender is not PasswordBox pb )
                return;

            var password = pb.Password;
            // Writing back triggers OnBoundPasswordChanged, which sees equal values and does not
            // reassign Password, ending the loop.
            SetBoundPassword( pb, password );
        }
    }
}
