/*
 * Binds the login flow's online registration page to the same online registration view model type
 * the other registration pages use, and rebinds it when the container adds a new instance. Unlike
 * those pages, it sets no initial focus.
 */
namespace PrinoTia.View.Views.Login.Pages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    using AlbeLix.Helpers;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for LoginOnlineRegistrationView.xaml
    /// </summary>
    public partial class LoginOnlineRegistrationView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoginOnlineRegistrationView" /> class.
        /// </summary>
        public LoginOnlineRegistrationView()
        {
            this.InitializeComponent();
            // Returning early in the designer skips both the lookup and the change registration.
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            this.DataContext = PrinoTiaVMContainer.Get<IOnlineRegistrationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IOnlineRegistrationViewModel>(ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    // Any later Added notice replaces the binding source outright.
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    break;
            }
        }
    }
}
