/*
 * Shows the subscription-activated screen in a window, without a log or any telemetry. The view
 * model is built from the parameter alone, and its close request closes the window. Unlike the
 * other windows, the data context is set from an Initialized handler rather than directly after
 * InitializeComponent. When the screen loads, the window is sized to it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using AlbeLix.Helpers;
using MinoDor.ViewModel.ViewModels;
using MinoDor.Model.SubscriptionScreen;

namespace MinoDor.View.Controls.SubscriptionScreen
{
    /// <summary>
    /// Interaction logic for SubscriptionActivatedScreenWindow.xaml
    /// </summary>
    public partial class SubscriptionActivatedScreenWindow : Window
    {
        private readonly SubscriptionActivatedScreenViewModel _subscriptionScreenViewModel;

        public SubscriptionActivatedScreenWindow(SubscriptionScreenParameter parameter)
        {
            Width = int.MaxValue;
            // The window starts at int.MaxValue until SubscriptionScreen_Loaded resizes it to the
            // screen.
            Height = int.MaxValue;

            _subscriptionScreenViewModel = new SubscriptionActivatedScreenViewModel(parameter);
            _subscriptionScreenViewModel.OnClose += ViewModelOnClose;

            // This subscription must come before InitializeComponent, because that call raises
            // Initialized; subscribing later would miss the event and leave the screen without a
            // data context.
            this.Initialized += Window_Initialized;

            InitializeComponent();

            // A null parameter makes the comparison false, so the default startup location is
            // kept.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // This runs during InitializeComponent, after the named screen element has been
            // assigned.
            this.SubscriptionScreen.DataContext = _subscriptionScreenViewModel;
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
