/*
 * Binds the unlock-key page to its view model from the shared container, and swaps the DataContext
 * whenever the container reports a newly added instance.
 */
namespace PrinoTia.View.Views.Normal.Pages
{
    using System.Windows.Controls;

    using PrinoTia.ViewModel.Interfaces.Pages;

    /// <summary>
    ///     Interaction logic for UnlockKeyView.xaml
    /// </summary>
    public partial class UnlockKeyView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="UnlockKeyView" /> class.
        /// </summary>
        public UnlockKeyView()
        {
            this.InitializeComponent();
            // InitializeComponent above has already built the controls whose bindings read this
            // DataContext.
            this.DataContext = PrinoTiaVMContainer.Get<IUnlockKeyViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IUnlockKeyViewModel>(this.ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    // Removal leaves the current binding untouched.
                    break;
            }
        }
    }
}
