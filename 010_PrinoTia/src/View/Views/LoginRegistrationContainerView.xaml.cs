/*
 * User control that takes the registration view model from PrinoTiaVMContainer as its data context
 * and swaps in any instance added later.
 */
using PrinoTia.View.Views.Login.Pages;
using PrinoTia.ViewModel.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace PrinoTia.View.Views
{
    public partial class LoginRegistrationContainerView : UserControl
    {
        public LoginRegistrationContainerView()
        {
            InitializeComponent();
            
            // This is null when no registration view model has been added yet; the Added callback
            // sets the data context later.
            DataContext = PrinoTiaVMContainer.Get<IRegistrationViewModel>();
            PrinoTiaVMContainer.RegisterForChanges<IRegistrationViewModel>(ViewModelChanged);
        }

        /// <summary>
        /// Only Added changes the data context; Removed leaves it as it is.
        /// </summary>
        private void ViewModelChanged(ViewModelEventEnum arg1, object arg2)
        {
            switch (arg1)
            {
                case ViewModelEventEnum.Added:
                    DataContext = arg2;
                    break;
                case ViewModelEventEnum.Removed:
                    break;
            }
        }
    }
}
