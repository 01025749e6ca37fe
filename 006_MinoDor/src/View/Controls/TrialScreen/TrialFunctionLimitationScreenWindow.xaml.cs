/*
 * Window that hosts the trial function limitation screen with a new
 * TrialFunctionLimitationScreenViewModel, closes when that view model raises OnClose, and on load
 * sizes itself to the screen and records a shown event.
 */
using System;
using System.Windows;
using AlbeLix.Helpers;
using MinoDor.Helpers;
using MinoDor.Model.TrialScreen;
using MinoDor.View.Extensions;
using MinoDor.ViewModel.ViewModels;
using CytaLin.Commons.Interfaces;
using DrabeRex;

namespace MinoDor.View.Controls.TrialScreen
{
    /// <summary>
    /// Interaction logic for TrialFunctionLimitationScreenWindow.xaml
    /// </summary>
    public partial class TrialFunctionLimitationScreenWindow
    {
        private readonly TrialFunctionLimitationScreenViewModel _trialFunctionLimitationScreenViewModel;

        public TrialFunctionLimitationScreenWindow(TrialScreenParameter parameter, ICytaLin log = null)
        {
            // Starts at int.MaxValue in both dimensions; the Loaded handler sets the real size
            // through WindowHelper.ResizeToContent.
            Width = int.MaxValue;
            Height = int.MaxValue;
            _trialFunctionLimitationScreenViewModel = new TrialFunctionLimitationScreenViewModel(parameter, log);
            _trialFunctionLimitationScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // The named screen exists only after InitializeComponent, so its data context is
            // assigned here; the window itself gets none.
            TrialFunctionLimitationScreen.DataContext = _trialFunctionLimitationScreenViewModel;

            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void TrialFunctionLimitationScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, TrialFunctionLimitationScreen, false);

            // Unlike the trial-over and free windows, this call also sends the view model's
            // TelemetryEventLabel; the remaining arguments are fixed values.
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", _trialFunctionLimitationScreenViewModel.TelemetryShownEventAction, _trialFunctionLimitationScreenViewModel?.TelemetryEventLabel, 0d, null, true);
        }
    }
}
