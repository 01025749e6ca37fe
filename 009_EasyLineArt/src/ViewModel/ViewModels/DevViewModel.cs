/*
 * Backs a developer view that shows the application type, purpose, connection state, subscription
 * data and a fixed list of line-art style options. Its commands delete a local registration file,
 * log out, open a custom dialog, show the subscription-activated window, or ask the main window to
 * show the introduction. Connection and subscription data come from the CynoRia facade, but only
 * when login is enabled. They are read at construction and again before the registration flow
 * restarts. The application type is read once and then updated from ApplicationTypeChanged
 * messages on the hub.
 */
using AlbeLix.Commands;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using AlbeLix.ViewModels;
using System.Collections.Generic;
using EasyLineArt.Model.ImageProcessing;
using EasyLineArt.Model.Enums;
using EasyLineArt.View.Controls;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TordeLio.Abstractions.Interfaces;
using CynoRia.Enums;
using CynoRia.Model;
using Easy.MessageHub;
using MinoDor.View.Controls.SubscriptionScreen;
using AbLanguage.Interface;
using MinoDor.Model.SubscriptionScreen;
using EasyLineArt.Model.Messages;

namespace EasyLineArt.ViewModel.ViewModels
{
    public class DevViewModel : BaseViewModel
    {
        private readonly AppInformation _appInformation;
        private readonly IMessageHub _messageHub;
        private readonly IMessageBoxPresenter _messagePresenter;

        private ApplicationType _applicationType;
        /// <summary>
        /// Starts as Disconnected, so Logout cannot execute until InitSubscriptionInformation reads
        /// another state; with login disabled it stays Disconnected.
        /// </summary>
        private ConnectionState _connectionState = ConnectionState.Disconnected;
        /// <summary>
        /// Stays null unless login is enabled, because only InitSubscriptionInformation assigns it.
        /// </summary>
        private SubscriptionData _subscriptionData;

        private IEnumerable<LineArtModelStyleOption> _lineArtModelStyleOptions;

        public ApplicationType ApplicationType
        {
            get => _applicationType;
            private set => SetProperty(ref _applicationType, value);
        }

        public ConnectionState ConnectionState
        {
            get => _connectionState;
            private set => SetProperty(ref _connectionState, value);
        }

        public SubscriptionData SubscriptionData
        {
            get => _subscriptionData;
            private set => SetProperty(ref _subscriptionData, value);
        }

        public IEnumerable<LineArtModelStyleOption> LineArtModelStyleOptions
        {
            get => _lineArtModelStyleOptions;
            set => SetProperty(ref _lineArtModelStyleOptions, value);
        }

        public Purpose Purpose => _appInformation.Purpose;
        
        public ICommand ClearRegistrationCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand DisplayDialogCommand { get; }
        public ICommand DisplayActiveSubscriptionCommand { get; }
        public ICommand DisplayIntroductionCommand { get; }

        public DevViewModel(AppInformation appInformation, IMessageHub messageHub, IMessageBoxPresenter messagePresenter)
        {
            _appInformation = appInformation;
            _messageHub = messageHub;
            _messagePresenter = messagePresenter;
            
            ClearRegistrationCommand = new RelayCommand(async x => await ClearRegistration());
            // CanLogout is the only command guard here; the other commands can always execute.
            LogoutCommand = new RelayCommand(async x => await Logout(), CanLogout);
            DisplayDialogCommand = new RelayCommand(async x => await DisplayDialog());
            DisplayActiveSubscriptionCommand = new RelayCommand(async x => await ShowSubscription());
            DisplayIntroductionCommand = new RelayCommand(async x => ShowIntroduction());

            InitSubscriptionInformation();
            // Read once; the handler below stores each new type, which raises the change.
            ApplicationType = PrinoTia.PrinoTiaFacade.ApplicationType;
            _messageHub.Subscribe<MinoDor.Model.Messages.ApplicationTypeChanged>(x => { ApplicationType = x.Type; });

            // Three options, one per LineArtModelStyle used here. Each pairs a style with a title,
            // a short description and an image path relative to the application's resources.
            LineArtModelStyleOptions = new List<LineArtModelStyleOption>
            {
                new LineArtModelStyleOption(LineArtModelStyle.Contour, "Contour", "Thin pencil lines.", "/Resources/Images/SketchTemplates/pencil_sketch.jpg"),
                new LineArtModelStyleOption(LineArtModelStyle.Opaque, "Opaque", "Bold ink / anime strokes.", "/Resources/Images/SketchTemplates/figure_sketch.jpg"),
                new LineArtModelStyleOption(LineArtModelStyle.Anime, "Anime", "Anime style strokes.", "/Resources/Images/SketchTemplates/digital_sketch.jpg")
            };
        }
        
        private async Task ShowSubscription()
        {
            // The parameter gets two fresh, empty SubscriptionData objects and null for its last
            // three arguments. The Feature2 to Feature4 settings and the "no thanks" caption are
            // lookup keys, not display text.
            SubscriptionScreenParameter subscriptionScreenParameter = new SubscriptionScreenParameter(
                MinoDor.AbstractApplication.AppInformation,
                MinoDor.AbstractApplication.Language,
                new SubscriptionData(),
                new SubscriptionData(),
                null,
                null,
                null)
            {
                Feature2DescriptionKey = "EasyLineArt.BuyScreen.FeatureKey2.Description",
                Feature2IconKey = "EasyLineArt.Icon.AnimeStyleIcon",
                Feature2Key = "EasyLineArt.BuyScreen.FeatureKey2.Title",
                Feature3DescriptionKey = "EasyLineArt.BuyScreen.FeatureKey3.Description",
                Feature3IconKey = "EasyLineArt.Icon.LiveMirroringIcon",
                Feature3Key = "EasyLineArt.BuyScreen.FeatureKey3.Title",
                Feature4DescriptionKey = "EasyLineArt.BuyScreen.FeatureKey4.Description",
                Feature4IconKey = "EasyLineArt.Icon.PremiumFeatureIcon",
                Feature4Key = "EasyLineArt.BuyScreen.FeatureKey4.Title",
                OptionalNoThanksCaptionKey = "EasyLineArt.BuyScreen.NoThanksCaption"
            };
            Window window = new SubscriptionActivatedScreenWindow(subscriptionScreenParameter);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog is modal, so this call returns only after the window is closed.
            window.ShowDialog();
        }

        private async Task DisplayDialog()
        {
            // A new dialog instance is created on each call, so no state carries over between
            // displays.
            await _messagePresenter.ShowCustomMessageBoxAsync(new WeeklyLimitationDialog());
        }

        private void InitSubscriptionInformation()
        {
            // With login disabled nothing is read, and both properties keep their previous values.
            if (_appInformation.Features.LoginEnabled)
            {
                ConnectionState = CynoRia.CynoRiaFacade.GetConnectionState();
                SubscriptionData = CynoRia.CynoRiaFacade.GetSubscriptionData();
            }
        }

        private async Task ClearRegistration()
        {
            // The file is named ".programData" and sits in the company's local app data folder. A
            // missing file is not an error, and the registration flow runs either way.
            string path = Path.Combine(AlbeLix.Helpers.ApplicationPathHelper.GetCompanyLocalAppDataPath(_appInformation.CompanyName), ".programData");
            if (File.Exists(path))
                File.Delete(path);

            await ShowRegistration();
        }

        private bool CanLogout(object obj)
        {
            // Every state other than Disconnected allows a logout.
            return ConnectionState != ConnectionState.Disconnected;
        }

        private async Task Logout()
        {
            // The logout finishes before ShowRegistration re-reads the connection state, so the
            // re-read sees the state after logout.
            await CynoRia.CynoRiaFacade.StartLogoutAsync();
            await ShowRegistration();
        }

        private async Task ShowRegistration()
        {
            // Read again, so that after logout the view shows (and Logout follows) the new state.
            InitSubscriptionInformation();

            // OnExplicitShutdown keeps the process alive when windows close during the restart;
            // the application then ends only when Shutdown is called explicitly.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            new GeneralWindowCommand().Execute(null);

            // Requires the running Application to be of type App; any other type makes this cast
            // throw InvalidCastException.
            await ((App)Application.Current).StartRegistrationAndApplication();
        }

        private void ShowIntroduction()
        {
            // Home is selected first, and the introduction request follows with ForceShow set to
            // true. That makes the introduction overlay view model reset to step 1.
            _messageHub.Publish(new SelectMainWindowView(MainWindowView.Home));
            _messageHub.Publish(new ShowIntroductionMessage(true));
        }
    }
}
