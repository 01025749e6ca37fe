using System.Collections.Generic;
using AbLanguage.Model;
using AlbeLix.ViewModels;
using CytaLin.Commons.Interfaces;

namespace AbLanguage.ViewModels
{
    /// <summary>
    /// Language selection for settings pages; CurrentLanguage follows every language change.
    /// </summary>
    public class LanguageViewModel : BaseViewModel
    {
        private readonly ICytaLin _log;
        private readonly Language _language;

        public LanguageViewModel(ICytaLin log, Language language)
        {
            _log = log;
            _language = language;
            _language.LanguageChanged += meta => InvokePropertyChanged(nameof(CurrentLanguage));
        }

        public List<LanguageMeta> Languages => _language.Languages;

        public LanguageMeta CurrentLanguage
        {
            get => _language.SelectedLanguage;
            set
            {
                if (value != null && value != _language.SelectedLanguage)
                {
                    _log?.Info("Language selected: " + value.LanguageName);
                    _language.SetLanguage(value);
                }
            }
        }
    }
}
