/*
 * Window that hosts the free-edition screen with a new FreeScreenViewModel, closes itself when the
 * view model raises OnClose, and on load sizes itself to the screen and records a shown event.
 */
using System;
using System.Windows;
using AlbeLix.Helpers;
using MinoDor.Model.FreeScreen;
using MinoDor.View.Extensions;
using MinoDor.ViewModel.ViewModels;
using CytaLin.Commons.Interfaces;
using DrabeRex;

namespace MinoDor.View.Controls.FreeScreen
{
    /// <summary>
    /// Interaction logic for FreeScreenWindow.xaml
    /// </summary>
    public partial class FreeScreenWindow
    {
        private readonly FreeScreenViewModel _freeScreenViewModel;

        public FreeScreenWindow(FreeScreenParameter parameter, ICytaLin log = null)
        {
            // Starts at int.MaxValue in both dimensions; ScreenLoaded sets the real size through
            // WindowHelper.ResizeToContent.
            Width = int.MaxValue;
            Height = int.MaxValue;
            _freeScreenViewModel = new FreeScreenViewModel(log, parameter);
            _freeScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // Screen exists only after InitializeComponent, so the data context is assigned here.
            Screen.DataContext = _freeScreenViewModel;

            // A null parameter or any other location keeps the window's own setting.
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

            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", _freeScreenViewModel.TelemetryShownEventAction, true);
        }
    }
}
