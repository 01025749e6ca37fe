/*
 * Binds the standard online registration page to the online registration view model from the
 * shared container, keeps it bound to the newest instance the container announces, and focuses the
 * first-name box on load. Design-time instances skip the container entirely.
 */
namespace PrinoTia.View.Views.Normal.Pages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    using AlbeLix.Helpers;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for OnlineRegistrationView.xaml
    /// </summary>
    public partial class OnlineRegistrationView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="OnlineRegistrationView" /> class.
        /// </summary>
        public OnlineRegistrationView()
        {
            this.InitializeComponent();
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            // Get supplies the initial view model, and the callback registered next handles
            // replacements.
            this.DataContext = PrinoTiaVMContainer.Get<IOnlineRegistrationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IOnlineRegistrationViewModel>(ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure to focus is swallowed rather than propagated out of the load handler.
                this.FirstNameTextBox.Focus();
            }
            catch { }
        }
    }
}
