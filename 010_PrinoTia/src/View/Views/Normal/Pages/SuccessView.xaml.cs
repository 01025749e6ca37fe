/*
 * Binds the success page to the success view model from the shared container, and rebinds it to
 * any instance the container later reports as added.
 */
namespace PrinoTia.View.Views.Normal.Pages
{
    using System.Windows.Controls;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for SuccessView.xaml
    /// </summary>
    public partial class SuccessView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="SuccessView" /> class.
        /// </summary>
        public SuccessView()
        {
            this.InitializeComponent();
            // This lookup is not guarded for the designer.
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
                    // Removal notices change nothing, so the previous view model stays bound.
                    break;
            }
        }
    }
}
