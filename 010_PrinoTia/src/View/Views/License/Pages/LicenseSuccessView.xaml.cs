/*
 * Binds the success page to the success view model from the shared container, and follows the
 * container's change notices so the page rebinds to any newly added instance.
 */
namespace PrinoTia.View.Views.License.Pages
{
    using System.Windows.Controls;

    using PrinoTia.View.Views.Normal.Pages;
    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    /// Interaction logic for LicenseSuccessView.xaml
    /// </summary>
    public partial class LicenseSuccessView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="LicenseSuccessView" /> class.
        /// </summary>
        public LicenseSuccessView()
        {
            this.InitializeComponent();
            // Unlike the registration pages, no design-time check guards this lookup.
            this.DataContext = PrinoTiaVMContainer.Get<ISuccessViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<ISuccessViewModel>(this.ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    // A removal leaves the previous view model bound.
                    break;
            }
        }
    }
}
