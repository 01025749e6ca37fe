/*
 * Tracks which main-window view is shown and sends every request to change it through the
 * SelectedView setter, whether it comes from SelectViewCommand or from a SelectMainWindowView
 * message. That setter is the single gate. In a restricted build it rejects LiveMirror and
 * publishes ShowBuyScreen instead, and a flag reset by the dispatcher limits that publish to one
 * until the UI goes idle.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using CytaLin.Commons.Interfaces;
using Easy.MessageHub;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.Messages;
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace EasyLineArt.ViewModel.ViewModels
{
    public sealed class MainWindowViewModel : BaseViewModel
    {
        private readonly ICytaLin _log;
        private readonly IMessageHub _messageHub;
        private readonly Dispatcher _dispatcher;
        private MainWindowView _selectedView;
        private bool _buyScreenPublishPending;

        /// <summary>
        /// True only when AppInformation exists and reports debug mode; a missing AppInformation
        /// gives false.
        /// </summary>
        public static bool IsDebug => MinoDor.AbstractApplication.AppInformation?.DebugMode == true;

        public MainWindowView SelectedView
        {
            get => _selectedView;
            set
            {
                // The selection is refused outright in restricted builds, so SelectedView keeps
                // its previous value, the view is told so, and the buy screen is shown instead.
                if (value == MainWindowView.LiveMirror && EasyLineArt.Model.RestrictedFeatureLimits.IsRestrictedBuild)
                {
                    InvokePropertyChanged(nameof(SelectedView));
                    PublishBuyScreenOncePerUiCycle();
                    return;
                }
                // An accepted selection clears the flag, so a later refusal can publish again at
                // once.
                _buyScreenPublishPending = false;
                SetProperty(ref _selectedView, value);
            }
        }

        public ICommand SelectViewCommand { get; }

        public MainWindowViewModel(
            ICytaLin log,
            IMessageHub messageHub,
            Dispatcher dispatcher)
        {
            _log = log;
            _messageHub = messageHub;
            _dispatcher = dispatcher;

            SelectViewCommand = new RelayCommandGeneric<MainWindowView>(v => SelectView(v));

           SubscribeToMessages();
        }

        private void SubscribeToMessages()
        {
           _messageHub.Subscribe<SelectMainWindowView>(msg => SelectView(msg.View));
        }

        private void SelectView(MainWindowView view)
        {
            SelectedView = view;
        }

        private void PublishBuyScreenOncePerUiCycle()
        {
            // Refused selections repeated before the dispatcher reaches idle priority stop here,
            // so only one buy-screen message goes out.
            if (_buyScreenPublishPending)
            {
                return;
            }

            _buyScreenPublishPending = true;
            _messageHub.Publish(new ShowBuyScreen());

            // With no dispatcher, nothing would reset the flag later, so it is cleared at once and
            // every refusal publishes.
            if (_dispatcher == null)
            {
                _buyScreenPublishPending = false;
                return;
            }

            // ApplicationIdle work runs after the pending UI work, so the flag stays set for the
            // rest of the current burst of updates.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                _buyScreenPublishPending = false;
            }), DispatcherPriority.ApplicationIdle);
        }
    }
}
