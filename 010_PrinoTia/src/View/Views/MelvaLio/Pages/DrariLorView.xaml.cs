/*
 * Binds this page to the online registration view model from the shared container, rebinding when
 * the container reports an added instance. It also focuses the first-name box when loaded.
 */
namespace PrinoTia.View.Views.MelvaLio.Pages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    using AlbeLix.Helpers;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for DrariLorView.xaml
    /// </summary>
    public partial class DrariLorView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="DrariLorView" /> class.
        /// </summary>
        public DrariLorView()
        {
            this.InitializeComponent();
            // Designer instances return here, so they carry no DataContext and register no
            // callback.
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
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    // Removal keeps the existing DataContext.
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus errors are caught and discarded, so loading continues even if the box
                // cannot take focus.
                this.FirstNameTextBox.Focus();
            }
            catch { }
        }
    }
}
