/*
 * Binds this registration page to the online registration view model from the shared container,
 * and rebinds it whenever the container reports that a new instance was added. Outside the
 * designer it also registers for those changes. Once loaded, it puts keyboard focus on the
 * first-name box.
 */
namespace PrinoTia.View.Views.License.Pages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    using AlbeLix.Helpers;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for LicenseOnlineRegistrationView.xaml
    /// </summary>
    public partial class LicenseOnlineRegistrationView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="LicenseOnlineRegistrationView" /> class.
        /// </summary>
        public LicenseOnlineRegistrationView()
        {
            this.InitializeComponent();
            // In the designer the empty branch leaves DataContext unset, so the container is never
            // touched there.
            if (DebugHelper.IsDesignTime())
            {
            }
            else
            {
                this.DataContext = PrinoTiaVMContainer.Get<IOnlineRegistrationViewModel>();
                PrinoTiaVMContainer.RegisterForChanges<IOnlineRegistrationViewModel>(ViewModelChanged);
            }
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
                // Any exception from Focus is swallowed, so a failed focus attempt cannot escape
                // the load handler.
                this.FirstNameTextBox.Focus();
            }
            catch { }
        }
    }
}
