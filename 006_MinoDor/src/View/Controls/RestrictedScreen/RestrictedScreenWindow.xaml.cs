/*
 * Shows the restricted screen in a window. The constructor creates a view model from the parameter
 * and log, and makes its close request close the window. After the XAML loads, the view model is
 * set on the named element Screen. When Screen loads, the window is sized to it and a fixed
 * restricted-shown local event is recorded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.TipScreen;
using MinoDor.Model.TrialScreen;
using DrabeRex;

namespace MinoDor.View.Controls.RestrictedScreen
{
    /// <summary>
    /// Interaction logic for RestrictedScreenWindow.xaml
    /// </summary>
    public partial class RestrictedScreenWindow : Window
    {
        private readonly RestrictedScreenViewModel _restrictedScreenViewModel;

        public RestrictedScreenWindow(RestrictedScreenParameter parameter, ICytaLin log = null)
        {
            Width = int.MaxValue;
            // The window keeps the int.MaxValue starting size until ScreenLoaded fits it to
            // Screen.
            Height = int.MaxValue;

            _restrictedScreenViewModel = new RestrictedScreenViewModel(parameter, log);
            _restrictedScreenViewModel.OnClose += ViewModelOnClose;

            // The Screen field is only assigned by this call, which is why the data context is set
            // after it.
            InitializeComponent();

            Screen.DataContext = _restrictedScreenViewModel;

            // Center placement applies only when a non-null parameter asks for CenterScreen;
            // otherwise the default remains.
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
            // The fixed action with true as the third argument means this event carries no
            // view-model data.
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", "restricted_shown", true);
        }
    }
}
