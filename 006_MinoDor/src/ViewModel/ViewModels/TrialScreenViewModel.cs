/*
 * Base for trial screens that count usage in items. It turns the maximum and remaining item counts
 * from the parameter into translated texts, and optional per-app keys fall back to built-in keys
 * when their lookup gives nothing. Title and introduction choose among trial-running, trial-over
 * and function-limitation keys through GetValueForTrialContext, using the items left and the
 * dialog type given to the buy-screen base. A language change runs the base reaction and then
 * re-raises the texts built here.
 */
using AlbeLix.Commands;
using AlbeLix.Helpers;
using MinoDor.Helpers;
using MinoDor.Model.Enums;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using AbLanguage.Model;
using CytaLin.Commons.Interfaces;
using System.Collections.Generic;
using System.Windows;

namespace MinoDor.ViewModel.ViewModels
{
    public abstract class TrialScreenViewModel : BuyScreenBaseViewModel
    {
        protected readonly TrialScreenParameter _parameter;

        /// <summary>
        /// Overridable so a subclass can swap the intro template; the app title or name is passed
        /// as its first format argument.
        /// </summary>
        protected virtual string _featureIntroKey => "MinoDor.TrialScreen.FeatureIntroTemplate";

        /// <summary>
        /// The new modifier hides the base member, and a subclass can hide this one again in turn.
        /// </summary>
        public new Visibility ItemsLimitationVisibility => Visibility.Visible;

        /// <summary>
        /// Zero or negative items left count as expired.
        /// </summary>
        public TrialFeatureState FeatureState => ItemsLeft > 0 ? TrialFeatureState.NOTEXPIRED : TrialFeatureState.EXPIRED;

        public int MaxItems => _parameter.MaxItems;

        public string MaxItemsText
        {
            get
            {
                // A null or empty lookup for the optional key falls back to the built-in template,
                // and MaxItems is passed as the first format argument.
                string translation = Language.GetTranslation(_parameter.OptionalTrialMaxItemsTemplateKey);

                if (string.IsNullOrEmpty(translation))
                {
                    translation = Language.GetTranslation("MinoDor.TrialScreen.MaxDaysTemplate");
                }

                return string.Format(translation, MaxItems);
            }
        }

        public int ItemsLeft => _parameter.ItemsLeft;

        public string ItemsLeftText
        {
            get
            {
                // Zero or fewer items returns the expired text with no count; with 3 items left, 3
                // is formatted into the remaining template.
                if (ItemsLeft <= 0)
                {
                    return Language.GetTranslation("MinoDor.TrialScreen.Expired");
                }
                else
                {
                    string translation = Language.GetTranslation(_parameter.OptionalTrialRemainingItemsTemplateKey);

                    if (string.IsNullOrEmpty(translation))
                    {
                        translation = Language.GetTranslation("MinoDor.TrialScreen.RemainingDaysTemplate");
                    }

                    return string.Format(translation, ItemsLeft);
                }
            }
        }

        /// <summary>
        /// Can exceed MaxItems when ItemsLeft is negative; for example, a maximum of 30 with -2
        /// left gives 32.
        /// </summary>
        public int ItemsUsed => MaxItems - ItemsLeft;

        public string FeatureIntroText
        {
            get
            {
                var title = GetAppTitleOrName();

                return string.Format(Language.GetTranslation(_featureIntroKey), title);
            }
        }

        public Visibility IntroductionTextVisibility
        {
            get
            {
                // IntroductionText returns an empty string instead of null, so Trim always has a
                // string to work on.
                return string.IsNullOrEmpty(IntroductionText.Trim()) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string AdditionalText
        { 
            get
            {
                return Language.GetTranslation(_parameter.OptionalIntroductionKey);
            }
        }

        public string IntroductionText
        {
            get
            {
                // With items left, the function-limitation key is used only for the
                // TrialFunctionUpgrade dialog and only when it is non-null, otherwise the running
                // key; with none left, the trial-over key.
                var introTranslationKey = GetValueForTrialContext(
                    _parameter.TrialRunningIntroductionKey,
                    _parameter.TrialOverIntroductionKey,
                    _parameter.FunctionLimitationIntroductionKey);

                string translation = Language.GetTranslation(introTranslationKey);

                // The same fallback key applies whatever the trial context.
                if (string.IsNullOrEmpty(translation))
                    translation = Language.GetTranslation("MinoDor.TrialRunningScreen.AdditionalText");

                return translation ?? string.Empty;
            }
        }

        public string TitleText
        {
            get
            {
                var titleTranslationKey = GetValueForTrialContext(
                    _parameter.OptionalTrialRunningTitleKey,
                    _parameter.OptionalTrialOverTitleKey,
                    _parameter.OptionalFunctionLimitationTitleKey);

                var translation = Language.GetTranslation(titleTranslationKey);

                // If the optional key gives nothing, the built-in template for the same context is
                // looked up instead.
                if (string.IsNullOrEmpty(translation))
                {
                    titleTranslationKey = GetValueForTrialContext(
                        "MinoDor.TrialRunningScreen.TitleTemplate",
                        "MinoDor.TrialOverScreen.TitleTemplate",
                        "MinoDor.TrialFunctionLimitationScreen.TitleTemplate");
                    translation = Language.GetTranslation(titleTranslationKey);
                }

                var title = GetAppTitleOrName();

                // The first format argument is the app title or name and the second is the maximum
                // item count.
                return string.Format(translation, title, MaxItems);
            }
        }

        protected TrialScreenViewModel(TrialScreenParameter parameter, Dialog trialDialogType, ICytaLin log = null) : base(log, parameter, trialDialogType)
        {
            _parameter = parameter;
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            base.LanguageChanged(newLanguage);
            InvokePropertyChanged(nameof(TitleText));
            InvokePropertyChanged(nameof(IntroductionTextVisibility));
            InvokePropertyChanged(nameof(IntroductionText));
            InvokePropertyChanged(nameof(AdditionalText));
            InvokePropertyChanged(nameof(MaxItemsText));
            InvokePropertyChanged(nameof(ItemsLeftText));
            InvokePropertyChanged(nameof(FeatureIntroText));
        }

        /// <summary>
        /// Items left above zero mean the running value, unless the dialog is TrialFunctionUpgrade
        /// and a non-default function value was given; zero or fewer mean the expired value. For
        /// example, 5 items left with TrialFunctionUpgrade and a null function key returns the
        /// running value.
        /// </summary>
        private T GetValueForTrialContext<T>(T trialRunningValue, T trialExpiredValue, T functionLimitationValue = default)
        {
            if (ItemsLeft > 0)
            {
                if (_trialDialogType == Dialog.TrialFunctionUpgrade && !EqualityComparer<T>.Default.Equals(functionLimitationValue, default))
                {
                    return functionLimitationValue;
                }
                else
                {
                    return trialRunningValue;
                }
            }
            else return trialExpiredValue;
        }
    }
}
