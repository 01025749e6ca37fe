/*
 * Backs a license notification that shows the days left from a LicenseScreenParameter. It picks an
 * expired or normal button style and the localized text from that count, and on buy records a
 * click and opens a website. The parameter and its AppInformation must be non-null, because the
 * constructor reads the title from them.
 */
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Helpers;
using MinoDor.Helpers;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.Pricing.Remote.Enums;
using AbNotification.ViewModel.ViewModels;
using DrabeRex;

namespace MinoDor.ViewModel.ViewModels {
    public class LicenseNotificationViewModel : NotificationViewModel {
        private readonly LicenseScreenParameter _parameter;
        public int DaysLeft => _parameter.DaysLeft;

        public Style ButtonStyle {
            get {
                return Application.Current.TryFindResource(DaysLeft == 0
                    ? "LicenseScreenExpiredButtonNotificationStyle"
                    : "LicenseScreenButtonNotificationStyle") as Style;
            }
        }

        public ICommand BuyCommand { get; set; }

        public LicenseNotificationViewModel(LicenseScreenParameter parameter) {
            _parameter = parameter;
            Title = _parameter.AppInformation.Title;
            IsCloseButtonVisible = true;

            BuyCommand = new RelayCommand(OnBuy);
        }

        public string DaysLeftText {
            get {
                // Key choice by DaysLeft: 1 gives RemainingDay, 3 gives RemainingDays, and 0 gives
                // NoRemainingDays. The count is then formatted into the resource string.
                var stringKey = $"MinoDor.LicenseScreen.RemainingDay{(DaysLeft == 1 ? string.Empty : "s")}";
                if (DaysLeft == 0) stringKey = "MinoDor.LicenseScreen.NoRemainingDays";

                var text = string.Format(Application.Current.TryFindResource(stringKey) as string, DaysLeft);
                return text;
            }
        }

        private void OnBuy(object obj) {
            DrabeRexFacade.AddLocalEventTelemetry("limitation_screens", "license_clicked", false);
            // Opens the override link if it is set, otherwise the special-offer URL for an expired
            // trial. The notification itself is not closed here.
            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink)) {
                InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            } else {
                var url = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, Dialog.TrialExpiredSpecialOffer);
                if (!string.IsNullOrEmpty(url)) {
                    InternetHelper.OpenUrl(url);
                }
            }
        }
    }
}
