/*
 * Binds the error page to the error view model from the shared container, and rebinds it whenever
 * the container reports that a new instance was added. Removals leave the old binding.
 */
namespace PrinoTia.View.Views.Normal.Pages
{
    using System.Windows.Controls;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="ErrorView" /> class.
        /// </summary>
        public ErrorView()
        {
            this.InitializeComponent();
            // The lookup runs in every context, including the designer, since no design-time check
            // precedes it.
            this.DataContext = PrinoTiaVMContainer.Get<IErrorViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IErrorViewModel>(ViewModelChanged);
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
    }
}
