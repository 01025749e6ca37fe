/*
 * Window for login registration, built the same way as the other registration windows. Its data
 * context is the window view model from PrinoTiaVMContainer, and it closes when the registration
 * view model raises CloseRegistrationWindowHandler. Both instances have to be in the container
 * first, or the subscription in the constructor fails on a null.
 */
using System;
using System.Windows;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Interfaces;

namespace PrinoTia.View.Windows
{
    public partial class LoginRegistrationWindow : Window
    {
        private readonly IRegistrationWindowViewModel _registrationWindowViewModel;
        private readonly IRegistrationViewModel _registrationViewModel;
        
        public LoginRegistrationWindow()
        {
            InitializeComponent();

            _registrationWindowViewModel = PrinoTiaVMContainer.Get<IRegistrationWindowViewModel>();
            DataContext = _registrationWindowViewModel;

            _registrationViewModel = PrinoTiaVMContainer.Get<IRegistrationViewModel>();
            // Subscribed on a shared view model and unsubscribed in Window_Closed, so the view model
            // does not keep this window alive after it closes.
            _registrationViewModel.CloseRegistrationWindowHandler += CloseRegistrationWindowHandler;
        }
        
        private void CloseRegistrationWindowHandler(object? sender, RegistrationStatus e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // When the window closes, the handler is detached and the window view model's Close is
            // called.
            _registrationViewModel.CloseRegistrationWindowHandler -= CloseRegistrationWindowHandler;
            _registrationWindowViewModel?.Close();
        }
    }
}
