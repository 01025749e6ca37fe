/*
 * Saves an object as XML in a single named entry of a new zip file, optionally password-protected,
 * and reads it back by finding the entry whose file name matches. Saving builds the whole archive
 * in memory and then copies it to disk. Loading streams through the entries until the first match.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Xml.Serialization;

namespace AlbeLix.Helpers
{
    public static class ZippedXmlSerializationHelper
    {
        /// <summary>
        /// FileMode.Create replaces any existing zip. The file is opened before serialization, so a
        /// failure while serializing leaves it empty.
        /// </summary>
        public static void SerializeToFileInZip(object obj, string name, string zip, string password = null)
        {
            using MemoryStream ms = new MemoryStream();
            using ZipOutputStream stream = new ZipOutputStream(ms);
            using FileStream fs = new FileStream(zip, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

            if (password != null)
                stream.Password = password;

            ZipEntry entry = new ZipEntry(name)
            {
                DateTime = DateTime.Now
            };

            stream.PutNextEntry(entry);

            // Uses the runtime type of obj; XmlSerializer needs that type to be public with a
            // parameterless constructor.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            serializer.Serialize(stream, obj);

            stream.CloseEntry();
            // Finish writes the archive's closing directory; without it the buffer would not be a
            // complete zip when copied.
            stream.Finish();

            // Rewinds the buffer so that CopyTo starts at the first byte.
            ms.Seek(0, SeekOrigin.Begin);
            ms.CopyTo(fs);

            fs.Close();
            stream.Close();
            ms.Close();
        }

        /// <summary>
        /// Returns null when the file is missing, the name is blank, or no entry matches.
        /// </summary>
        public static object DeserializeFromFileInZip(Type type, string name, string zip, string password = null)
        {
            if (File.Exists(zip) is false)
                return null;

            if (string.IsNullOrWhiteSpace(name))
                return null;

            object obj = null;

            using FileStream fsRead = new FileStream(zip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using ZipInputStream stream = new ZipInputStream(fsRead);

            if (password != null)
                stream.Password = password;

            ZipEntry entry;
            while ((entry = stream.GetNextEntry()) != null)
            {
                // Compares only the file-name part and ignores case, so "data/Settings.xml"
                // matches "settings.xml". The first match wins.
                if (string.Equals(Path.GetFileName(entry.Name), name, StringComparison.InvariantCultureIgnoreCase) is false)
                    continue;

                XmlSerializer serializer = new XmlSerializer(type);
                // Reads from the zip stream positioned at this entry; type must match the type
                // that was serialized.
                obj = serializer.Deserialize(stream);

                break;
            }

            stream.Close();
            fsRead.Close();

            return obj;
        }
    }
}
