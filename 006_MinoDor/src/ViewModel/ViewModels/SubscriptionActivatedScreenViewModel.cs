/*
 * Backs a subscription-activated screen with a title and four features, each having an icon, a
 * name and a description taken from keys on the parameter. Icons are resolved from application
 * resources, with a check-mark key used when a feature gives none; texts come from the parameter's
 * language. The class does not derive from the price base, so it subscribes to the language event
 * itself and re-raises the translated texts on a change. Its close command raises OnClose.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using AlbeLix.Models.Enums;
using AlbeLix.ViewModels;
using MinoDor.Model.SubscriptionScreen;
using AbLanguage.Interface;
using AbLanguage.Model;
using PrinoTia;
using System;
using System.Windows;
using System.Windows.Input;

namespace MinoDor.ViewModel.ViewModels
{
    public class SubscriptionActivatedScreenViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only when a feature icon key is null; an empty key is passed through as is.
        /// </summary>
        private const string _fallbackFeatureIconKey = "CheckMarkIcon";

        private readonly ILanguage _language;
        private readonly SubscriptionScreenParameter _parameter;

        public event EventHandler OnClose;

        /// <summary>
        /// FindResource throws when the key is not found, unlike the TryFindResource calls below,
        /// which return null.
        /// </summary>
        public object Feature1Icon => Application.Current.FindResource(_parameter.Feature1IconKey ?? _fallbackFeatureIconKey);

        public object Feature2Icon => Application.Current.FindResource(_parameter.Feature2IconKey ?? _fallbackFeatureIconKey);

        public object Feature3Icon => Application.Current.FindResource(_parameter.Feature3IconKey ?? _fallbackFeatureIconKey);

        public object Feature4Icon => Application.Current.FindResource(_parameter.Feature4IconKey ?? _fallbackFeatureIconKey);

        public string Feature1 => _language.GetTranslation(_parameter.Feature1Key);

        public string Feature2 => _language.GetTranslation(_parameter.Feature2Key);

        public string Feature3 => _language.GetTranslation(_parameter.Feature3Key);

        public string Feature4 => _language.GetTranslation(_parameter.Feature4Key);

        public string Feature1Description => _language.GetTranslation(_parameter.Feature1DescriptionKey);

        public string Feature2Description => _language.GetTranslation(_parameter.Feature2DescriptionKey);

        public string Feature3Description => _language.GetTranslation(_parameter.Feature3DescriptionKey);

        public string Feature4Description => _language.GetTranslation(_parameter.Feature4DescriptionKey);

        /// <summary>
        /// The three fallback icons use fixed resource keys and give null for a missing key.
        /// </summary>
        public object FallbackFeature1Icon => Application.Current.TryFindResource("FreeSupportFeatureIcon");

        public object FallbackFeature2Icon => Application.Current.TryFindResource("NoTimeLimitFeatureIcon");

        public object FallbackFeature3Icon => Application.Current.TryFindResource("NoFeatureLimitFeatureIcon");

        /// <summary>
        /// The app title fills the first placeholder; AppInformation is read without a check, so
        /// the parameter must carry one.
        /// </summary>
        public string TitleText => string.Format(_language.GetTranslation("MinoDor.SubscriptionScreen.Activated.Title"), _parameter.AppInformation.Title);

        public ICommand CloseCommand { get; }

        public SubscriptionActivatedScreenViewModel(SubscriptionScreenParameter parameter)
        {
            // Only the parameter is guarded; parameter.Language must also be non-null for the
            // subscription below.
            Guard.ThrowIfNull(parameter, nameof(parameter));

            _parameter = parameter;
            _language = parameter.Language;
            _language.LanguageChanged += LanguageChanged; ;
            CloseCommand = new RelayCommand(Close);
        }

        public void Close(object obj) => Close();

        public void Close()
        {
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Icons are not raised here because none of them depends on the language.
        /// </summary>
        public void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(Feature1));
            InvokePropertyChanged(nameof(Feature1Description));
            InvokePropertyChanged(nameof(Feature2));
            InvokePropertyChanged(nameof(Feature2Description));
            InvokePropertyChanged(nameof(Feature3));
            InvokePropertyChanged(nameof(Feature3Description));
            InvokePropertyChanged(nameof(Feature4));
            InvokePropertyChanged(nameof(Feature4Description));
            InvokePropertyChanged(nameof(TitleText));
        }
    }
}
