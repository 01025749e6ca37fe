using System.IO;
using System.Text.Json;
using System.Xml.Serialization;

namespace AlbeLix.Helpers
{
    /// <summary>
    /// Reads and writes objects as XML through XmlSerializer or as JSON through System.Text.Json,
    /// using strings or files.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        ///     Serializes an object to an XML string
        /// </summary>
        /// <typeparam name="T">The object's class type.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The generated data as an XML string.</returns>
        public static string XmlSerializeToString<T>(T obj)
        {
            using var stringWriter = new StringWriter();
            var xmlSerializer = new XmlSerializer(typeof(T));
            xmlSerializer.Serialize(stringWriter, obj);
            return stringWriter.ToString();
        }

        /// <summary>
        ///     Serializes an object to disk.
        /// </summary>
        /// <typeparam name="T">The object's class type.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="path">The location the data will be written to.</param>
        public static void XmlSerializeToFile<T>(T obj, string path)
        {
            // FileMode.Create truncates any existing file. Readers may keep the file open while it
            // is written.
            using var myFileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            var mySerializer = new XmlSerializer(typeof(T));
            mySerializer.Serialize(myFileStream, obj);
        }

        /// <summary>
        ///     Deserializes data from an XML string.
        /// </summary>
        /// <typeparam name="T">The class type of the generated data.</typeparam>
        /// <param name="data">The XML string that contains the data.</param>
        /// <returns>An object that contains the values from the XML string.</returns>
        public static T XmlDeserializeFromString<T>(string data)
        {
            // Rejects null or whitespace input before the XML reader sees it.
            Guard.ThrowIfNullOrWhitespace(data);

            T deserializedData;
            using var stringReader = new StringReader(data);
            var xmlSerializer = new XmlSerializer(typeof(T));
            deserializedData = (T)xmlSerializer.Deserialize(stringReader);
            return deserializedData;
        }

        /// <summary>
        ///     Deserializes data from an XML file.
        /// </summary>
        /// <typeparam name="T">The class type of the generated data.</typeparam>
        /// <param name="path">The file that contains the data.</param>
        /// <returns>An object that contains the values from the XML file.</returns>
        public static T XmlDeserializeFromFile<T>(string path)
        {
            // Checks for the file up front so that a missing path gives a FileNotFoundException
            // carrying that path.
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found.", path);

            T deserializedData;
            using var myFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var mySerializer = new XmlSerializer(typeof(T));
            deserializedData = (T)mySerializer.Deserialize(myFileStream);
            return deserializedData;
        }

        /// <summary>
        ///     Serializes an object to a Json string
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The generated data as a Json string.</returns>
        /// <exception cref="JsonException"/>
        public static string JsonSerializeToString(object obj)
        {
            // The runtime type of obj is serialized because the parameter is object. Default
            // serializer options are used.
            string jsonString = JsonSerializer.Serialize(obj);
            return jsonString;
        }

        /// <summary>
        ///     Deserializes data from a Json string.
        /// </summary>
        /// <param name="jsonString">The Json string that contains the data.</param>
        /// <returns>An object of type <c>T</c> that contains the values from the Json string.</returns>
        /// <exception cref="JsonException"/>
        public static T JsonDeserializeFromString<T>(string jsonString) 
        {
            // Default options are used, so property names must match in case. The JSON literal
            // "null" yields default(T).
            T obj = JsonSerializer.Deserialize<T>(jsonString);
            return obj;
        }

        /// <summary>
        ///     Deserializes data from a Json string.
        ///     If an error occurs, the default value of <c>T</c> is returned.
        /// </summary>
        /// <param name="jsonString">The Json string that contains the data.</param>
        /// <returns>An object of type <c>T</c> that contains the values from the Json string.</returns>
        public static T SafeJsonDeserializeFromString<T>(string jsonString)
        {
            // Swallows every exception, so malformed input cannot be told apart from an input that
            // is literally null.
            try
            {
                return JsonDeserializeFromString<T>(jsonString);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        ///     Serializes an object to disk.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="path">The location the data will be written to.</param>
        /// <exception cref="JsonException"/>
        /// <exception cref="IOException"/>
        public static void JsonSerializeToFile(object obj, string path)
        {
            // A null object is rejected here, although the string overload would serialize it as
            // "null".
            Guard.ThrowIfNull(obj);

            string jsonString = JsonSerializeToString(obj);
            // Creates the file or overwrites it completely.
            File.WriteAllText(path, jsonString);
        }

        /// <summary>
        ///     Deserializes data from an Json file.
        /// </summary>
        /// <typeparam name="T">The class type of the generated data.</typeparam>
        /// <param name="path">The file that contains the data.</param>
        /// <returns>An object that contains the values from the Json file.</returns>
        public static T JsonDeserializeFromFile<T>(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found.", path);

            // Reads the whole file into memory before parsing.
            string jsonString = File.ReadAllText(path);
            return JsonDeserializeFromString<T>(jsonString);
        }
    }
}
