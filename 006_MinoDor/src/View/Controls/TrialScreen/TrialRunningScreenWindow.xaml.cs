/*
 * Shows the trial-running screen in a window. The constructor builds a view model from the
 * caller's parameter and optional log, and routes the view model's close request to Close. It then
 * loads the XAML and gives the view model to the named screen element. When that element loads,
 * the window resizes itself to it and records a local event under the action name that the view
 * model supplies.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.TrialScreen;
using DrabeRex;

namespace MinoDor.View.Controls.TrialScreen
{
    /// <summary>
    /// Interaction logic for TrialRunningScreenWindow.xaml
    /// </summary>
    public partial class TrialRunningScreenWindow : Window
    {
        private readonly TrialRunningScreenViewModel _trialRunningScreenViewModel;
        public TrialRunningScreenWindow(TrialScreenParameter parameter, ICytaLin log = null)
        {
            // Width and Height start at int.MaxValue and keep that value until the Loaded handler
            // resizes the window to its content.
            Width = int.MaxValue;
            Height = int.MaxValue;

            _trialRunningScreenViewModel = new TrialRunningScreenViewModel(parameter, log);
            // Subscribed before InitializeComponent, so a close request is handled from the moment
            // the view model exists.
            _trialRunningScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // This must come after InitializeComponent, because that call creates the named
            // element; before it, the field is still null.
            TrialRunningScreen.DataContext = _trialRunningScreenViewModel;

            // The null-conditional makes a null parameter compare unequal, so the default startup
            // location is kept.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void TrialRunningScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, TrialRunningScreen, false);
            // The event action comes from the view model, unlike the fixed action strings used by
            // the other limitation windows.
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", _trialRunningScreenViewModel.TelemetryShownEventAction, true);
        }
    }
}
