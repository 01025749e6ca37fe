using System;
using System.Collections.Generic;
using AbLanguage.Model;

namespace AbLanguage.Interface
{
    /// <summary>
    /// Translations of the selected language and the list of available languages.
    /// </summary>
    public interface ILanguage
    {
        LanguageMeta SelectedLanguage { get; }
        List<LanguageMeta> Languages { get; }
        bool IsGermanSelected { get; }

        event Action<LanguageMeta> LanguageChanged;
        event Action<LanguageMeta> InitializationFinished;

        /// <summary>Returns the text for the key, or an empty string when the key is null or unknown.</summary>
        string GetTranslation(string key);

        /// <summary>Returns the text for the key from the module's own language file (<c>module.json</c>).</summary>
        string GetTranslation(string module, string key);

        void SetLanguage(LanguageMeta language);
    }
}
