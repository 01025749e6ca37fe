/*
 * Shows the tip screen in a window. The view model is built from the parameter and log, and its
 * close request closes the window. After the XAML loads, the view model becomes the named screen's
 * data context. On load, the window is sized to the screen and a fixed tip-shown local event is
 * recorded.
 */
using System;
using System.Windows;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.TipScreen;
using DrabeRex;

namespace MinoDor.View.Controls.TipScreen
{
    /// <summary>
    /// Interaction logic for TipScreenWindow.xaml
    /// </summary>
    public partial class TipScreenWindow : Window
    {
        private readonly TipScreenViewModel _tipScreenViewModel;
        public TipScreenWindow(TipScreenParameter parameter, ICytaLin log = null)
        {
            // The window starts at int.MaxValue in both dimensions until the Loaded handler
            // resizes it to the screen.
            Width = int.MaxValue;
            Height = int.MaxValue;

            _tipScreenViewModel = new TipScreenViewModel(parameter, log);
            _tipScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // Placed after InitializeComponent, because the named screen field is only assigned by
            // that call.
            this.TipScreen.DataContext = _tipScreenViewModel;

            // When the parameter is null, the comparison is false and the XAML or default startup
            // location stays.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void TipScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, this.TipScreen, false);
            // Records a fixed action with true as the third argument, so nothing here depends on
            // view-model state.
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", "tip_shown", true);
        }
    }
}
