using System.Globalization;

namespace AbLanguage.Model
{
    /// <summary>
    /// One available language: its culture, its name (the culture name, as stored in the settings)
    /// and the folder holding its language files.
    /// </summary>
    public class LanguageMeta
    {
        public LanguageMeta(CultureInfo cultureInfo, string filePath)
        {
            CultureInfo = cultureInfo;
            LanguageName = cultureInfo.Name;
            FilePath = filePath;
        }

        public CultureInfo CultureInfo { get; }
        public string LanguageName { get; }
        public string FilePath { get; }

        public override string ToString() => CultureInfo.NativeName;
    }
}
