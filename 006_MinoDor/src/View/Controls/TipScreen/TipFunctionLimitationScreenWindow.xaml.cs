/*
 * Shows the tip function-limitation screen in a window, in the same sequence as the other
 * limitation windows. The constructor creates the view model, hooks its close request, loads the
 * XAML and then sets the named screen's data context. When that screen loads, the window is sized
 * to it and a fixed shown event is recorded. That event is labelled with the view model's
 * telemetry label.
 */
using System;
using System.Windows;
using AlbeLix.Helpers;
using MinoDor.Model.TipScreen;
using MinoDor.ViewModel.ViewModels;
using CytaLin.Commons.Interfaces;
using DrabeRex;

namespace MinoDor.View.Controls.TipScreen
{
    /// <summary>
    /// Interaction logic for TipFunctionLimitationWindow.xaml
    /// </summary>
    public partial class TipFunctionLimitationWindow : Window
    {
        private readonly TipFunctionLimitationScreenViewModel _tipFunctionLimitationScreenViewModel;
        public TipFunctionLimitationWindow(TipScreenParameter parameter, ICytaLin log = null)
        {
            // The oversized starting size stays in place until the Loaded handler calls
            // ResizeToContent.
            Width = int.MaxValue;
            Height = int.MaxValue;

            _tipFunctionLimitationScreenViewModel = new TipFunctionLimitationScreenViewModel(parameter, log);
            _tipFunctionLimitationScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // This can only run after InitializeComponent, which is where the named screen element
            // is created.
            TipFunctionLimitationScreen.DataContext = _tipFunctionLimitationScreenViewModel;

            // A null parameter leaves the default startup location, because the null-conditional
            // yields null and not CenterScreen.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void TipFunctionLimitationScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, TipFunctionLimitationScreen, false);
            // Unlike the plain tip window, which passes true as the third argument, this one
            // passes the view model's label.
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", "tiptrial_functionlimitation_shown", _tipFunctionLimitationScreenViewModel?.TelemetryEventLabel);
        }
    }
}
