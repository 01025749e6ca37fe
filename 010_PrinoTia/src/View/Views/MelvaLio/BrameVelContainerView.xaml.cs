using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;
using System.Windows.Controls;

namespace PrinoTia.View.Views.MelvaLio
{
    /// <summary>
    ///     Interaction logic for BrameVelContainerView.xaml
    /// </summary>
    public partial class BrameVelContainerView : UserControl
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="BrameVelContainerView" /> class.
        /// </summary>
        public BrameVelContainerView()
        {
            // Same page set as the normal container, except the online registration page is the
            // MelvaLio variant.
            this.InitializeComponent();
            // The view binds to the shared registration model. Pages inside bind to their own page
            // models.
            this.DataContext = PrinoTiaVMContainer.Get<IRegistrationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IRegistrationViewModel>(ViewModelChanged);
        }

        /// <summary>
        /// Added rebinds to the supplied model, while Removed is deliberately a no-op so the last
        /// model stays bound.
        /// </summary>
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
