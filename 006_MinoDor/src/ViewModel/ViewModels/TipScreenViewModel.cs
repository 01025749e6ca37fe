/*
 * Plain tip screen: a title formatted with the app title or name, its own telemetry action names,
 * and the Donation dialog passed to the buy-screen base. A language change runs the base reaction
 * and then re-raises the title.
 */
using AlbeLix.Models;
using MinoDor.Helpers;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TipScreen;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using DrabeRex;
using System.Windows;

namespace MinoDor.ViewModel.ViewModels
{
    public class TipScreenViewModel : BuyScreenBaseViewModel
    {
        public string TitleText => string.Format(Language.GetTranslation("MinoDor.TipScreen.Title"), GetAppTitleOrName());

        public override string TelemetryClickEventAction => "tip_clicked";

        public override string TelemetryShownEventAction => "tip_shown";

        public TipScreenViewModel(TipScreenParameter parameter, ICytaLin log = null) : base(log, parameter, Dialog.Donation) { }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            base.LanguageChanged(newLanguage);
            InvokePropertyChanged(nameof(TitleText));
        }
    }
}
