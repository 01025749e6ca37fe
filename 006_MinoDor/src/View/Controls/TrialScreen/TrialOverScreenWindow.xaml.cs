/*
 * Window that hosts the trial-over screen, passing the parameter, log and firstTimeDiscount flag
 * to a new TrialOverScreenViewModel, closing when it raises OnClose, and on load sizing itself to
 * the screen and recording a shown event.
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
    /// Interaction logic for TrialOverScreenWindow.xaml
    /// </summary>
    public partial class TrialOverScreenWindow
    {
        private readonly TrialOverScreenViewModel _trialOverScreenViewModel;

        public TrialOverScreenWindow(TrialScreenParameter parameter, bool firstTimeDiscount = false, ICytaLin log = null)
        {
            // Starts at int.MaxValue; TrialOverScreen_OnLoaded sets the real size through
            // WindowHelper.ResizeToContent.
            Width = int.MaxValue;
            Height = int.MaxValue;
            _trialOverScreenViewModel = new TrialOverScreenViewModel(parameter, log, firstTimeDiscount);
            _trialOverScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            TrialOverScreen.DataContext = _trialOverScreenViewModel;

            // Only CenterScreen from the parameter is applied; a null parameter or any other
            // location keeps the window's own setting.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void TrialOverScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, TrialOverScreen, false);

            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", _trialOverScreenViewModel.TelemetryShownEventAction, true);
        }
    }
}
