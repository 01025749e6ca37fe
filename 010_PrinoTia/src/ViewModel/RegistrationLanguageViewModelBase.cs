/*
 * Base view model that gives a language selector its language list and chosen language, and keeps
 * a culture in step with them. The constructor and both language events all go through
 * UpdateCultureInfo, which sets the culture, raises change notices and then calls the
 * OnRegistrationLanguageChanged hook that subclasses override.
 */
using System;
using System.Collections.Generic;
using AlbeLix.ViewModels;
using AbLanguage;
using AbLanguage.Interface;
using AbLanguage.Model;

namespace PrinoTia.ViewModel
{
   /// <summary>
   /// Base VM class for LanguageSelector based views.
   /// 
   /// Provides Languages and SelectedLanguage properites.
   /// 
   /// Subscribes to languege events and updates selected language.
   /// </summary>
   public abstract class RegistrationLanguageViewModelBase : BaseViewModel
   {
      protected readonly ILanguage _language;
      protected System.Globalization.CultureInfo _cultureInfo;

      public List<LanguageMeta> Languages => _language.Languages;

      public LanguageMeta SelectedLanguage
      {
         get => _language.SelectedLanguage;
         set
         {
            // Setting null, or the language already selected, is ignored, so a binding echo never
            // calls SetLanguage again.
            if (value is not null && !value.Equals(_language.SelectedLanguage))
            {
               _language.SetLanguage(value);
            }
         }
      }


      protected RegistrationLanguageViewModelBase(ILanguage language)
      {
         _language = language ??
                     throw new ArgumentNullException(nameof(language));

         // This runs inside the base constructor, so an override of OnRegistrationLanguageChanged
         // first runs before the derived constructor body has run.
         UpdateCultureInfo();

         _language.LanguageChanged += OnLanguageChanged;
         _language.InitializationFinished += OnInitializationFinished;
      }



      private void OnInitializationFinished(LanguageMeta newLanguage)
      {
         UpdateCultureInfo();
      }

      private void OnLanguageChanged(LanguageMeta meta)
      {
         UpdateCultureInfo();
      }

      private void UpdateCultureInfo()
      {
         // Falls back to the invariant culture while no language is selected, so _cultureInfo is
         // never null after construction.
         _cultureInfo = _language.SelectedLanguage?.CultureInfo ?? System.Globalization.CultureInfo.InvariantCulture;
         InvokePropertyChanged(nameof(SelectedLanguage));
         InvokePropertyChanged(nameof(Languages));
         OnRegistrationLanguageChanged(_language.SelectedLanguage);
      }

      protected virtual void OnRegistrationLanguageChanged(LanguageMeta newLanguage)
      {
      }
   }
}
