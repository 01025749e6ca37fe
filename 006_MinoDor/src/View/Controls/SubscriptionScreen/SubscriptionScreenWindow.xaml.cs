/*
 * Shows the subscription screen in a window. The view model is built from the parameter and
 * optional log, and its close request closes the window. After InitializeComponent creates the
 * named screen, the view model is assigned as its data context. When the screen loads, the window
 * is resized to fit it, and no telemetry event is recorded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.SubscriptionScreen;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helpers;

namespace MinoDor.View.Controls.SubscriptionScreen
{
    /// <summary>
    /// Interaction logic for SubscriptionScreenWindow.xaml
    /// </summary>
    public partial class SubscriptionScreenWindow : Window
    {
        private readonly SubscriptionScreenViewModel _subscriptionScreenViewModel;

        public SubscriptionScreenWindow(SubscriptionScreenParameter parameter, ICytaLin log = null)
        {
            Width = int.MaxValue;
            // The window starts at int.MaxValue and keeps that size until
            // SubscriptionScreen_Loaded calls ResizeToContent.
            Height = int.MaxValue;

            _subscriptionScreenViewModel = new SubscriptionScreenViewModel(parameter, log);
            _subscriptionScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();

            // This must follow InitializeComponent, which is the call that assigns the named
            // SubscriptionScreen field.
            this.SubscriptionScreen.DataContext = _subscriptionScreenViewModel;

            // When the parameter is null, the null-conditional yields null and the startup
            // location is left unchanged.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void SubscriptionScreen_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.ResizeToContent(this, this.SubscriptionScreen, false);
        }
    }
}
