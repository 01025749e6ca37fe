/*
 * Binds the registration container to the registration view model from the shared container, and
 * rebinds it whenever the container announces a replacement instance.
 */
namespace PrinoTia.View.Views
{
    using System.Windows.Controls;

    using PrinoTia.ViewModel.Interfaces;

    /// <summary>
    ///     Interaction logic for LicenseRegistrationContainerView.xaml
    /// </summary>
    public partial class LicenseRegistrationContainerView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="LicenseRegistrationContainerView" /> class.
        /// </summary>
        public LicenseRegistrationContainerView()
        {
            // InitializeComponent runs first so the XAML-built children exist before DataContext
            // is set and their bindings resolve against it.
            this.InitializeComponent();
            this.DataContext = PrinoTiaVMContainer.Get<IRegistrationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IRegistrationViewModel>(ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    // arg2 is assigned with no cast or type check.
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    break;
            }
        }
    }
}
