/*
 * Saves an object as UTF-8 JSON in a single named entry of a new zip file, optionally
 * password-protected, and reads it back with System.Text.Json. Saving streams straight into the
 * file. Loading opens the archive for random access and matches full entry names exactly.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace AlbeLix.Helpers
{
    public static class ZippedJsonSerializationHelper
    {
        /// <summary>
        /// Serializes before the file is opened, so a serialization failure leaves any existing zip
        /// untouched; otherwise FileMode.Create replaces it.
        /// </summary>
        public static void SerializeToFileInZip<T>(T obj, string entryName, string zipFilePath, string password = null) where T : class
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(obj));

            using MemoryStream dataMs = new(dataBytes);
            using FileStream zipFs = new(zipFilePath, FileMode.Create, FileAccess.Write, FileShare.Read);
            using ZipOutputStream stream = new(zipFs);

            // A blank password, not only null, means no encryption.
            if (!string.IsNullOrWhiteSpace(password))
                stream.Password = password;

            ZipEntry entry = new(entryName)
            {
                DateTime = DateTime.Now
            };

            stream.PutNextEntry(entry);

            dataMs.WriteTo(stream);

            stream.CloseEntry();

            // Finish writes the archive's closing directory before the file is closed.
            stream.Finish();
            stream.Close();

            zipFs.Close();
            dataMs.Close();
        }

        /// <summary>
        /// DeserializeFromFileInZip&lt;AppStartupReportRequest&gt;("FileName.Json", "/path/to/zip.zip");
        /// </summary>
        public static T DeserializeFromFileInZip<T>(string name, string zip, string password = null) where T : class
        {
            // Returns null when the file is missing, the name is blank, or no entry matches.
            if (File.Exists(zip) is false)
                return null;

            if (string.IsNullOrWhiteSpace(name))
                return null;

            T result = null;

            using FileStream zipFs = new(zip, FileMode.Open, FileAccess.Read, FileShare.Read);
            using ZipFile zipFile = new(zipFs);

            if (!string.IsNullOrWhiteSpace(password))
                zipFile.Password = password;

            foreach (ZipEntry zipEntry in zipFile)
            {
                // Directory entries are skipped.
                if (zipEntry.IsFile is false)
                    continue;

                // Exact, case-sensitive match on the full entry path, so "data/a.json" does not
                // match "a.json".
                if (string.Equals(name, zipEntry.Name) is false)
                    continue;

                using MemoryStream ms = new();
                // Decompresses the entry, decrypting it when a password is set, into memory before
                // decoding it as UTF-8.
                zipFile.GetInputStream(zipEntry).CopyTo(ms);
                string json = Encoding.UTF8.GetString(ms.ToArray());

                // A JSON literal null yields a null result.
                result = JsonSerializer.Deserialize<T>(json);

                break;
            }

            return result;
        }
    }
}
