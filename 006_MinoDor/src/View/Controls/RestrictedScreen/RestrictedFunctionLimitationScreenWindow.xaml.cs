/*
 * Shows the restricted function-limitation screen in a window. The view model is created from the
 * parameter and log, and its close request is routed to Close. The named element Screen gets the
 * view model as data context once InitializeComponent has created it. When Screen loads, the
 * window shrinks to fit it and records a restricted function-limitation event. That event is
 * labelled with the view model's telemetry label.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.TipScreen;
using DrabeRex;

namespace MinoDor.View.Controls.RestrictedScreen
{
    /// <summary>
    /// Interaction logic for RestrictedFunctionLimitationWindow.xaml
    /// </summary>
    public partial class RestrictedFunctionLimitationWindow : Window
    {
        private readonly RestrictedFunctionLimitationScreenViewModel _restrictedFunctionLimitationScreenViewModel;
        public RestrictedFunctionLimitationWindow(RestrictedScreenParameter parameter, ICytaLin log = null)
        {
            Width = int.MaxValue;
            // Both dimensions start at int.MaxValue and hold that value until ScreenLoaded resizes
            // the window to Screen.
            Height = int.MaxValue;

            _restrictedFunctionLimitationScreenViewModel = new RestrictedFunctionLimitationScreenViewModel(parameter, log);
            // Hooked before InitializeComponent, so any close request raised after construction
            // reaches the window.
            _restrictedFunctionLimitationScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // This has to follow InitializeComponent, since Screen is null until that call assigns
            // it.
            Screen.DataContext = _restrictedFunctionLimitationScreenViewModel;

            // A null parameter leaves the startup location unchanged, because the null-conditional
            // comparison is false.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void ScreenLoaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, Screen, false);
            // The third argument is the view model's label, whereas the plain restricted window
            // passes true.
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", "restricted_functionlimitation_shown", _restrictedFunctionLimitationScreenViewModel?.TelemetryEventLabel);
        }
    }
}
