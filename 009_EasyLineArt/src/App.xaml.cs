/*
 * Starts EasyLineArt on the AbstractApplication base. It supplies the app information and loads
 * the JSON settings. It builds the Autofac container of services and view models, and routes
 * app-type changes and buy-screen requests through the message hub. The main window's view model
 * is resolved from that container, so CreateMainWindow depends on AppInitialization having built
 * it. As IRestrictedWindowPresenter, the app also shows the restricted screens as modal windows.
 */
using System;
using System.IO;
using System.Windows;
using AbLanguage.Interface;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using Autofac;
using CytaLin.Commons.Interfaces;
using Easy.MessageHub;
using EasyLineArt.Interfaces;
using EasyLineArt.Model;
using EasyLineArt.Model.Messages;
using EasyLineArt.Services;
using EasyLineArt.ViewModel.ViewModels;
using MinoDor;
using MinoDor.Helpers;
using MinoDor.Model;
using MinoDor.Model.Messages;
using MinoDor.View.Controls.RestrictedScreen;
using MinoDor.View.Extensions;
using PrinoTia;
using TordeLio.BeldaTor.Autofac;

namespace EasyLineArt
{
    /// <summary>
    /// EasyLineArt's start: app information, settings, the container and the main window; also
    /// shows MinoDor's restricted screens.
    /// </summary>
    public partial class App : AbstractApplication, IRestrictedWindowPresenter
    {
        /// <summary>
        /// Built in AppInitialization; CreateMainWindow and the view model resolver use it.
        /// </summary>
        private IContainer _container;

        /// <summary>
        /// The base Settings instance, typed; AbstractApplication saves it on exit.
        /// </summary>
        public static new AppSettings Settings => (AppSettings)AbstractApplication.Settings;

        protected override AppInformation CreateAppInformation()
        {
            var appInformation = new AppInformation
            {
                AppId = 1001,
                AppName = "EasyLineArt",
                CompanyName = "Obrotia",
                PromoTag = "elat-known-tag",
                Title = "EasyLineArt",
                Version = 1.0,
                Year = 2026,
                Purpose = Purpose.RentalRegistered,
                SetupAppId = "EasyLineArt"
            };
            appInformation.Features.LoginEnabled = true;
            // The free tier: "continue free" registers an e-mail address and runs restricted.
            appInformation.Features.LiteRegistration = true;
            // The sign-in client; its secret is not part of the sources.
            appInformation.AdditionalParameters["ClientId"] = "easylineart-desktop";
            appInformation.AdditionalParameters["ClientSecret"] = string.Empty;
            return appInformation;
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            // A fresh AppSettings at the JSON path is the fallback, used when no file exists, when
            // Load returns null or when loading throws.
            string configurationPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            AppSettings settings = new AppSettings(configurationPath);

            try
            {
                if (File.Exists(configurationPath))
                {
                    // A null result from Load keeps the fresh settings instead of returning null.
                    settings = AppSettings.Load(configurationPath) ?? settings;
                }
            }
            catch (Exception ex)
            {
                Log?.Error("Loading settings failed!", ex);
                // A file that fails to load is backed up and the defaults are returned, so a
                // broken settings file does not stop startup.
                SettingsFileBackupHelper.BackupInvalidSettingsFile(Log, configurationPath);
            }

            return settings;
        }

        protected override bool IsSettingsExportImportEnabled => true;

        /// <summary>
        /// The framework applies a staged import as BaseSettings; App.Settings needs AppSettings.
        /// </summary>
        protected override void ReplaceSettingsWithImport<T>() => base.ReplaceSettingsWithImport<AppSettings>();

        protected override void ConfigureFeatureScreenParameter(FeatureScreenParameter parameter)
        {
            // Only features 2 to 4 and the no-thanks caption are set here. The values are keys for
            // resources, not display text.
            parameter.Feature2Key = "EasyLineArt.BuyScreen.FeatureKey2.Title";
            parameter.Feature2DescriptionKey = "EasyLineArt.BuyScreen.FeatureKey2.Description";
            parameter.Feature2IconKey = "EasyLineArt.Icon.AnimeStyleIcon";
            parameter.Feature3Key = "EasyLineArt.BuyScreen.FeatureKey3.Title";
            parameter.Feature3DescriptionKey = "EasyLineArt.BuyScreen.FeatureKey3.Description";
            parameter.Feature3IconKey = "EasyLineArt.Icon.LiveMirroringIcon";
            parameter.Feature4Key = "EasyLineArt.BuyScreen.FeatureKey4.Title";
            parameter.Feature4DescriptionKey = "EasyLineArt.BuyScreen.FeatureKey4.Description";
            parameter.Feature4IconKey = "EasyLineArt.Icon.PremiumFeatureIcon";
            parameter.OptionalNoThanksCaptionKey = "EasyLineArt.BuyScreen.NoThanksCaption";
        }

        protected override void AppInitialization()
        {
            var builder = new ContainerBuilder();
            // Single instances: the view models subscribe to the hub and never unsubscribe.
            builder.RegisterType<MessageHub>().As<IMessageHub>().SingleInstance();
            // Objects the base class already created are registered as they are, so every consumer
            // gets the same Log, Language, AppInformation, Settings and Dispatcher.
            builder.RegisterInstance(Log).As<ICytaLin>();
            builder.RegisterInstance(Language).As<ILanguage>();
            builder.RegisterInstance(AppInformation);
            builder.RegisterInstance(Settings);
            builder.RegisterInstance(Dispatcher);
            // The app itself is the presenter that view models use to open the restricted windows.
            builder.RegisterInstance(this).As<IRestrictedWindowPresenter>();
            builder.RegisterType<ImageProcessingService>().As<IImageProcessingService>().SingleInstance();
            builder.RegisterType<TemplateGeneratorService>().As<ITemplateGeneratorService>().SingleInstance();
            builder.RegisterType<TelemetryService>().As<ITelemetryService>().SingleInstance();
            builder.RegisterType<MainWindowViewModel>().SingleInstance();
            builder.RegisterType<HomeViewModel>().SingleInstance();
            builder.RegisterType<ImageViewModel>().SingleInstance();
            builder.RegisterType<PatternViewModel>().SingleInstance();
            builder.RegisterType<LiveMirrorViewModel>().SingleInstance();
            builder.RegisterType<DevViewModel>().SingleInstance();
            builder.RegisterType<IntroductionOverlayViewModel>().SingleInstance();
            builder.RegisterType<WeeklyLimitationDialogViewModel>().SingleInstance();
            // GetUserEmail is called once, while the container is being configured. Its value is
            // fixed as the userEmail constructor argument of the single SettingsViewModel.
            builder.RegisterType<SettingsViewModel>().WithParameter("userEmail", PrinoTiaFacade.GetUserEmail()).SingleInstance();
            builder.RegisterTordeLio((context, configuration) => configuration.DefaultResourcePrefix = "EasyLineArt");
            _container = builder.Build();

            // View model lookups from XAML resolve through this container, so they get the same
            // single instances as injected code.
            ViewModelLocatorExtension.InitResolver(type => _container.Resolve(type));

            var messageHub = _container.Resolve<IMessageHub>();
            // Application-type changes from the facade are republished as ApplicationTypeChanged
            // hub messages for the subscribed view models.
            PrinoTiaFacade.ApplicationTypeChanged += (sender, type) => messageHub.Publish(new ApplicationTypeChanged(type));
            // Published from worker threads too (ImageProcessingService), so shown on the UI thread.
            messageHub.Subscribe<ShowBuyScreen>(_ =>
                Dispatcher.BeginInvoke(new Action(ShowRestrictedFunctionLimitationWindow)));
        }

        protected override Window CreateMainWindow()
        {
            // Resolving here returns the single MainWindowViewModel, the same instance other
            // resolutions get.
            return new MainWindow { DataContext = _container.Resolve<MainWindowViewModel>() };
        }

        protected override void OnExit(object sender, ExitEventArgs e)
        {
            // Temporary image files are removed before the base exit handling, which saves the
            // settings.
            ImageProcessingService.CleanupTempFiles();
            base.OnExit(sender, e);
        }

        public void ShowRestrictedScreenWindow(bool force = false)
        {
            // Unless forced, the window opens only in a restricted build; otherwise the call
            // returns without showing anything.
            if (!force && !RestrictedFeatureLimits.IsRestrictedBuild)
            {
                return;
            }

            ShowModalWindow(new RestrictedScreenWindow(GetRestrictedScreenParameter(), Log) { Title = AppInformation.Title });
        }

        public void ShowRestrictedFunctionLimitationWindow()
        {
            // Opens without the restricted-build check; ShowBuyScreen messages lead here through
            // the dispatcher.
            ShowModalWindow(new RestrictedFunctionLimitationWindow(GetRestrictedScreenParameter(), Log) { Title = AppInformation.Title });
        }
    }
}
