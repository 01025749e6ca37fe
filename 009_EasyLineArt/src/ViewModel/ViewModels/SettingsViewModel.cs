/*
 * Extends the shared settings view model with a selectable settings category and a way to replay
 * the introduction. SelectedCategory can be set by SelectCategoryCommand or by a
 * SelectSettingsCategory message from the hub; both go through SelectCategory. Replaying the
 * introduction clears HasSeenIntroduction and saves the settings. It then switches the main window
 * to Home, publishes ShowIntroductionMessage and records telemetry.
 */
using System;
using System.Windows.Input;
using AlbeLix.Commands;
using MinoDor.Model;
using MinoDor.ViewModel.ViewModels.Settings;
using EasyLineArt.Model;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.Messages;
using AbLanguage.Interface;
using AlbeLix.Models;
using MinoDor.Model.Pricing.Remote.Enums;
using AlbeLix.Helpers;
using MinoDor.Helpers;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using EasyLineArt.Interfaces;

namespace EasyLineArt.ViewModel.ViewModels
{
    public class SettingsViewModel : SettingsViewModelBase
    {
        /// <summary>
        /// Telemetry label recorded under the settings category when the introduction is replayed.
        /// </summary>
        private const string _showIntroduction = "showIntroduction";

        private readonly Easy.MessageHub.IMessageHub _messageHub;
        private readonly AppSettings _appSettings;
        private readonly ITelemetryService _telemetryService;

        private SettingsCategory _selectedCategory;

        public SettingsCategory SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        public ICommand SelectCategoryCommand { get; }
        public ICommand ShowIntroductionCommand { get; }

        /// <summary>
        /// The language is handed to the base class through an as-cast to AbLanguage.Language, so
        /// any other ILanguage implementation reaches the base as null.
        /// </summary>
        public SettingsViewModel(AppInformation appInformation,
            AppSettings settings,
            CytaLin.Commons.Interfaces.ICytaLin logger,
            ILanguage language,
            Easy.MessageHub.IMessageHub messageHub,
            ITelemetryService telemetryService,
            string userEmail,
            SettingsExportImportConfiguration? configuration = null)
            : base(appInformation, settings, logger, language as AbLanguage.Language, userEmail, configuration)
        {
            _messageHub = messageHub;
            _appSettings = settings;
            _telemetryService = telemetryService;

            SelectCategoryCommand = new RelayCommandGeneric<SettingsCategory>(c => SelectCategory(c));
            ShowIntroductionCommand = new RelayCommand(_ => ShowIntroduction());

            // Lets other views open a given settings category through the hub, without holding a
            // reference to this view model.
            messageHub.Subscribe<SelectSettingsCategory>(msg => SelectCategory(msg.Category));
        }

        private void SelectCategory(SettingsCategory category)
        {
            SelectedCategory = category;
        }

        private void ShowIntroduction()
        {
            // The flag is cleared and saved before the Home view and introduction messages go out,
            // so it is already false when they are handled.
            _appSettings.HasSeenIntroduction = false;
            _appSettings.Save();
            _messageHub.Publish(new SelectMainWindowView(MainWindowView.Home));
            _messageHub.Publish(new ShowIntroductionMessage(true));
            _telemetryService.RecordEvent("settings", _showIntroduction);
        }
    }
}
