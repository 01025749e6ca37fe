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

        public void Save(T details)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            try
            {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                using (TextWriter writer = new StreamWriter(Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)), ConfigurationFile)))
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
                // UriBuilder because SpecialFolder ApplicationData return wrong path if user is different
                // https://stackoverflow.com/questions/5046931/is-there-an-alternative-to-environment-specialfolder-applicationdata-for-window
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                using (TextReader reader = new StreamReader(Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)), ConfigurationFile)))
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
