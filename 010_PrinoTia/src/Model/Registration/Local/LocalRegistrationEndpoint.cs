/*
 * Keeps registration and license data as JSON inside password-protected zip files in one folder,
 * each archive holding a single entry named like the file itself. Reads return null when the file
 * is missing, and also when unzipping or parsing throws, since default is null for these reference
 * types. Writes first make sure the folder exists; any exception from the zip helper is caught and
 * the call returns normally. Both archives use the same password, so reading works only with the
 * value used for writing.
 */
using AlbeLix.Helpers;
using PrinoTia.Model.Registration.Local.Interfaces;
using PrinoTia.Model.Registration.Local.Models;
using System;
using System.IO;

namespace PrinoTia.Model.Registration.Local
{
    public class LocalRegistrationEndpoint : ILocalRegistrationEndpoint
    {
        private readonly string _sourceFolder;
        private readonly string _password = "ZIP_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Each name serves both as the file name in the folder and as the entry name inside that
        /// zip.
        /// </summary>
        private readonly string _registrationFile = ".programData";
        private readonly string _licenseFile = ".licenseData";

        public LocalRegistrationEndpoint(string sourceFolder)
        {
            Guard.ThrowIfNullOrWhitespace(sourceFolder, nameof(sourceFolder));

            _sourceFolder = sourceFolder;
        }

        public LocalLicenseData ReadLicenseData()
        {
            if (!File.Exists(Path.Combine(_sourceFolder, _licenseFile)))
                return null;

            try
            {
                // The helper takes the entry name first, then the full archive path and the
                // password.
                return ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalLicenseData>(_licenseFile, Path.Combine(_sourceFolder, _licenseFile), _password);
            }
            catch (Exception)
            {
                return default;
            }
        }

        public LocalRegistrationData ReadRegistrationData()
        {
            if (!File.Exists(Path.Combine(_sourceFolder, _registrationFile)))
                return null;

            try
            {
                return ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalRegistrationData>(_registrationFile, Path.Combine(_sourceFolder, _registrationFile), _password);
            }
            catch (Exception)
            {
                return default;
            }
        }

        public void Write(LocalRegistrationData data)
        {
            // Throws for null data and also for data whose ProgramRegistrations is null; both
            // cases report the parameter name "data".
            Guard.ThrowIfNull(data?.ProgramRegistrations, nameof(data));
            // Does nothing when the folder already exists, so every write can call it.
            Directory.CreateDirectory(_sourceFolder);

            try
            {
                ZippedJsonSerializationHelper.SerializeToFileInZip(data, _registrationFile, Path.Combine(_sourceFolder, _registrationFile), _password);
            }
            catch (Exception)
            {

            }
        }

        public void Write(LocalLicenseData data)
        {
            // Only null data is rejected here, unlike the registration overload, which also checks
            // ProgramRegistrations.
            Guard.ThrowIfNull(data, nameof(data));
            Directory.CreateDirectory(_sourceFolder);

            try
            {
                ZippedJsonSerializationHelper.SerializeToFileInZip(data, _licenseFile, Path.Combine(_sourceFolder, _licenseFile), _password);
            }
            catch (Exception)
            {

            }
        }
    }
}
