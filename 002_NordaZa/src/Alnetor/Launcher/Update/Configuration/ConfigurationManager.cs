/*
 * Reads and writes one object of type T as XML in a file next to the executing assembly. The path
 * is rebuilt on each access from the assembly's code base and the file name, which defaults to
 * Launcher.cfg. Save discards any exception, so a failed write leaves no trace. Load returns null
 * on any failure, such as a missing file or XML that does not match T, so callers must check for
 * null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Alnetor.Launcher.Update.Configuration
{
    public class ConfigurationManager<T> where T : class
    {
        public ConfigurationManager(string configurationFile = @"Launcher.cfg")
        {
            ConfigurationFile = configurationFile;
        }

        public string ConfigurationFile { get; set; }

        // UriBuilder because SpecialFolder ApplicationData return wrong path if user is different
        // https://stackoverflow.com/questions/5046931/is-there-an-alternative-to-environment-specialfolder-applicationdata-for-window
        private string ConfigurationPath
        {
            get
            {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                // UnescapeDataString turns escapes such as %20 back into characters before the
                // directory is taken, so "C:/My%20App/x.dll" yields "C:/My App".
                return Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)), ConfigurationFile);
            }
        }

        public void Save(T details)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            try
            {
                using (TextWriter writer = new StreamWriter(ConfigurationPath))
                {
                    serializer.Serialize(writer, details);
                }
            }
            catch (Exception)
            {
            }
        }

        public T Load()
        {
            T result;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            try
            {
                using (TextReader reader = new StreamReader(ConfigurationPath))
                {
                    result = serializer.Deserialize(reader) as T;
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

    }
}
