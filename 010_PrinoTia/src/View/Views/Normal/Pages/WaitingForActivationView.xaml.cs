/*
 * Binds the waiting-for-activation page to its view model from the shared container. Each time the
 * container reports a new instance added, it replaces the DataContext so the bindings follow it.
 */
namespace PrinoTia.View.Views.Normal.Pages
{
    using System.Windows.Controls;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for WaitingForActivationView.xaml
    /// </summary>
    public partial class WaitingForActivationView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="WaitingForActivationView" /> class.
        /// </summary>
        public WaitingForActivationView()
        {
            this.InitializeComponent();
            this.DataContext = PrinoTiaVMContainer.Get<IWaitingForActivationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IWaitingForActivationViewModel>(this.ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    // arg2 is used as-is, without checking its type.
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    // Removal is ignored, and the page keeps showing the last bound view model.
                    break;
            }
        }
    }
}
