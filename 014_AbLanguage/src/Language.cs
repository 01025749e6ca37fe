using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using AbLanguage.Interface;
using AbLanguage.Model;
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;

namespace AbLanguage
{
    /// <summary>
    /// Loads the language files under the exe's Assets/Languages (one folder per culture holding flat
    /// JSON files <c>{"Full.Key": "Text"}</c>, all merged) and translates keys in the selected language.
    /// </summary>
    public class Language : ILanguage
    {
        private const string _fallbackLanguage = "en-US";

        private readonly ICytaLin _log;
        private Dictionary<string, string> _translations = new Dictionary<string, string>();
        private Dictionary<string, Dictionary<string, string>> _modules = new Dictionary<string, Dictionary<string, string>>();

        /// <param name="name">The language to select (culture name as stored in the settings); null selects the system's language.</param>
        public Language(string name, ICytaLin log)
        {
            _log = log;
            var folder = ApplicationPathHelper.GetLanguageFolderPath();
            Languages = new List<LanguageMeta>();
            if (Directory.Exists(folder))
            {
                foreach (var directory in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
                {
                    try
                    {
                        Languages.Add(new LanguageMeta(CultureInfo.GetCultureInfo(Path.GetFileName(directory)), directory));
                    }
                    catch (CultureNotFoundException)
                    {
                        _log?.Warn("No culture for language folder " + directory);
                    }
                }
            }

            var selected = Find(name) ?? Find(CultureInfo.CurrentUICulture.Name) ?? Find(_fallbackLanguage) ?? Languages.FirstOrDefault();
            if (selected != null)
            {
                SetLanguage(selected);
            }
            else
            {
                _log?.Error("No language files found in " + folder);
            }

            InitializationFinished?.Invoke(SelectedLanguage);
        }

        public LanguageMeta SelectedLanguage { get; private set; }
        public List<LanguageMeta> Languages { get; }
        public bool IsGermanSelected => SelectedLanguage?.CultureInfo.TwoLetterISOLanguageName == "de";

        public event Action<LanguageMeta> LanguageChanged;
        public event Action<LanguageMeta> InitializationFinished;

        public string GetTranslation(string key) => Translate(_translations, key);

        public string GetTranslation(string module, string key)
            => Translate(module != null && _modules.TryGetValue(module, out var translations) ? translations : null, key);

        private string Translate(Dictionary<string, string> translations, string key)
        {
            if (key != null && translations != null && translations.TryGetValue(key, out var text))
            {
                return text;
            }

            _log?.Debug("Missing translation: " + key);
            return string.Empty;
        }

        public void SetLanguage(LanguageMeta language)
        {
            var translations = new Dictionary<string, string>();
            var modules = new Dictionary<string, Dictionary<string, string>>();
            foreach (var file in Directory.GetFiles(language.FilePath, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                try
                {
                    var module = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
                    modules[Path.GetFileNameWithoutExtension(file)] = module;
                    foreach (var pair in module)
                    {
                        translations[pair.Key] = pair.Value;
                    }
                }
                catch (Exception ex)
                {
                    _log?.Error("Loading language file failed: " + file, ex);
                }
            }

            _translations = translations;
            _modules = modules;
            SelectedLanguage = language;

            // WPF is only loaded in the application; elsewhere (tests under Mono) there are no resources to fill.
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
            {
                MergeIntoApplicationResources();
            }

            LanguageChanged?.Invoke(language);
        }

        private LanguageMeta Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return Languages.FirstOrDefault(l => string.Equals(l.LanguageName, name, StringComparison.OrdinalIgnoreCase))
                   ?? Languages.FirstOrDefault(l => name.StartsWith(l.CultureInfo.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Puts the translations into the application's resources for XAML and FindResource.
        /// </summary>
        private void MergeIntoApplicationResources()
        {
            var application = Application.Current;
            if (application == null)
            {
                return;
            }

            foreach (var pair in _translations)
            {
                application.Resources[pair.Key] = pair.Value;
            }
        }
    }
}
