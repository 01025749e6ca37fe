/*
 * Backs a message-box style dialog with two actions. Closing reports an OK result through
 * ButtonClicked to whoever shows the dialog. Upgrading opens the offer URL for this dialog in the
 * browser and does not raise ButtonClicked. Each action records a buyScreen telemetry event.
 */
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using MinoDor.Helpers;
using MinoDor.Model.Pricing.Remote.Enums;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using EasyLineArt.Interfaces;

namespace EasyLineArt.ViewModel.ViewModels
{
    public class WeeklyLimitationDialogViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        /// <summary>
        /// Telemetry labels for the two buttons, recorded under the buyScreen category.
        /// </summary>
        private const string _upgradeToPro = "upgradeToPro";
        private const string _closeWeeklyLimitation = "closeWeeklyLimitation";

        private readonly AppInformation _appInformation;
        private readonly ITelemetryService _telemetryService;

        public event ButtonClicked? ButtonClicked;

        public ICommand SwitchToProCommand { get; }
        public ICommand CloseCommand { get; }

        public WeeklyLimitationDialogViewModel(AppInformation appInformation, ITelemetryService telemetryService)
        {
            _appInformation = appInformation;
            _telemetryService = telemetryService;

            SwitchToProCommand = new RelayCommand(_ => SwitchToPro());
            CloseCommand = new RelayCommand(_ => Close());
        }

        private void Close()
        {
            // The result is raised before telemetry is recorded, so listeners react first.
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));

            _telemetryService.RecordEvent("buyScreen", _closeWeeklyLimitation);
        }

        private void SwitchToPro()
        {
            // The offer URL is built from the app information together with this dialog's
            // identifier.
            InternetHelper.OpenUrl(DiscountAndUrlHelper.GetOfferUrl(_appInformation, Dialog.BuyScreenSkipLimitationDialog));
            
            _telemetryService.RecordEvent("buyScreen", _upgradeToPro);
        }
    }
}
