/*
 * Hosts the license screen. The constructor builds a LicenseScreenViewModel from the parameter,
 * subscribes to its OnClose so the view model can close the window, and sets it as DataContext.
 * Once the LicenseScreen control has loaded, the window is resized to that content and a telemetry
 * event records whether the first-time-discount variant was shown.
 */
using System;
using System.Windows;
using AlbeLix.Helpers;
using MinoDor.Model;
using MinoDor.Model.LicenseScreen;
using MinoDor.ViewModel.ViewModels;
using CytaLin.Commons.Interfaces;
using DrabeRex;

namespace MinoDor.View.Controls.LicenseScreen {
    public partial class LicenseScreenWindow : Window {
        private readonly LicenseScreenViewModel _licenseScreenViewModel;
        public LicenseScreenWindow(LicenseScreenParameter parameter, bool firstTimeDiscount = false, ICytaLin log = null) {
            // Width and height start at int.MaxValue and are replaced when the loaded handler
            // resizes the window to its content.
            Width = int.MaxValue;
            Height = int.MaxValue;

            _licenseScreenViewModel = new LicenseScreenViewModel(parameter, log, firstTimeDiscount);
            _licenseScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();
            DataContext = _licenseScreenViewModel;

            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen) {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e) {
            Close();
        }

        private void LicenseScreen_OnLoaded(object sender, RoutedEventArgs e) {
            WindowHelper.ResizeToContent(this, LicenseScreen, false);
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", _licenseScreenViewModel.FirstTimeDiscount ? "license_firsttime_shown" : "license_shown", true);
        }
    }
}
