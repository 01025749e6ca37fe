/*
 * Binds the registration container to the registration view model from the shared container, and
 * rebinds it when the container announces a newly added instance. Removals keep the old one.
 */
namespace PrinoTia.View.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    using PrinoTia.ViewModel.Interfaces;

    /// <summary>
    ///     Interaction logic for RegistrationContainerView.xaml
    /// </summary>
    public partial class RegistrationContainerView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="RegistrationContainerView" /> class.
        /// </summary>
        public RegistrationContainerView()
        {
            this.InitializeComponent();
            // No design-time check precedes this lookup, so it runs in the designer too.
            this.DataContext = PrinoTiaVMContainer.Get<IRegistrationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IRegistrationViewModel>(ViewModelChanged);
        }

        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    // The new object becomes the binding source for child elements that inherit
                    // this DataContext.
                    this.DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    break;
            }
        }
    }
}
