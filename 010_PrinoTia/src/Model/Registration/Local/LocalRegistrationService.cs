/*
 * Every call reads the registration or licence data afresh through the endpoint, changes it in
 * memory and writes the whole object back, so nothing is cached between calls. Registration data
 * comes through ReadRegistrationData, which turns a missing file or list into empty ones, and
 * entries are matched by AppId.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeLix.Helpers;
using AlbeLix.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local.Interfaces;
using PrinoTia.Model.Registration.Local.Models;

namespace PrinoTia.Model.Registration.Local
{
    /// <summary>
    /// The locally stored user, the programs' first starts and registration states, and their
    /// activated licences. Every change is written at once.
    /// </summary>
    public class LocalRegistrationService : ILocalRegistrationService
    {
        private readonly ILocalRegistrationEndpoint _endpoint;
        private readonly RegistrationTimeProvider _timeProvider;

        public LocalRegistrationService(ILocalRegistrationEndpoint endpoint, RegistrationTimeProvider timeProvider)
        {
            _endpoint = Guard.ThrowIfNull(endpoint);
            _timeProvider = Guard.ThrowIfNull(timeProvider);
        }

        public User GetLocalUser() => ReadRegistrationData().User;

        public void SetLocalUser(User user)
        {
            var data = ReadRegistrationData();
            data.User = user;
            _endpoint.Write(data);
        }

        /// <summary>
        /// The program's entry; a program seen for the first time is stored with now as its first start.
        /// </summary>
        public ProgramRegistration GetProgramRegistration(AppInformation appInformation)
        {
            var data = ReadRegistrationData();
            // Only the first entry with this AppId is used.
            var registration = data.ProgramRegistrations.FirstOrDefault(r => r.AppId == appInformation.AppId);
            if (registration == null)
            {
                // A read that finds nothing also writes: the new entry is stored, so the first
                // query for a program fixes the first start its trial days are counted from.
                registration = AddProgram(data, appInformation);
                _endpoint.Write(data);
            }

            return registration;
        }

        public void SetRegistrationStatus(AppInformation appInformation, RegistrationStatus status, string unlockKey = null)
        {
            var data = ReadRegistrationData();
            // An unknown program gets its entry here too, with now as its first start, in the same
            // write as its status.
            var registration = data.ProgramRegistrations.FirstOrDefault(r => r.AppId == appInformation.AppId) ?? AddProgram(data, appInformation);
            registration.Status = status;
            // A null key keeps the stored one. With "K1" stored, a call without a key keeps "K1",
            // while a call with "K2" replaces it.
            registration.UnlockKey = unlockKey ?? registration.UnlockKey;
            _endpoint.Write(data);
        }

        public ProgramLicense GetLicense(AppInformation appInformation)
            => _endpoint.ReadLicenseData()?.Licenses?.FirstOrDefault(l => l.AppId == appInformation.AppId);

        public void SetLicense(ProgramLicense license)
        {
            var data = _endpoint.ReadLicenseData() ?? new LocalLicenseData();
            data.Licenses ??= new List<ProgramLicense>();
            // Removing first keeps at most one licence per AppId, the newest.
            data.Licenses.RemoveAll(l => l.AppId == license.AppId);
            data.Licenses.Add(license);
            _endpoint.Write(data);
        }

        /// <summary>
        /// Adds the entry to the given data without writing it; each caller writes the data itself
        /// afterwards.
        /// </summary>
        private ProgramRegistration AddProgram(LocalRegistrationData data, AppInformation appInformation)
        {
            var registration = new ProgramRegistration { AppId = appInformation.AppId, FirstStart = _timeProvider.UtcNow };
            data.ProgramRegistrations.Add(registration);
            return registration;
        }

        private LocalRegistrationData ReadRegistrationData()
        {
            var data = _endpoint.ReadRegistrationData() ?? new LocalRegistrationData();
            data.ProgramRegistrations ??= new List<ProgramRegistration>();
            return data;
        }
    }
}
