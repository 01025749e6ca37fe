using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Interfaces
{
    /// <summary>
    /// Decides and changes the program's registration: online by e-mail, offline, by licence key,
    /// and counts trial and licence days.
    /// </summary>
    public interface IRegistrationManager
    {
        ApplicationType ApplicationType { get; }

        event EventHandler<ApplicationType> ApplicationTypeChanged;

        void SetApplicationType(ApplicationType applicationType);

        int GetDaysUntilTrialExpires(AppInformation appInformation, int days);

        /// <summary>
        /// int.MaxValue when the licence never expires, 0 without a licence.
        /// </summary>
        int GetDaysUntilLicenseExpires(AppInformation appInformation);

        User GetUser();

        /// <summary>
        /// A given user is stored as the local user before the check.
        /// </summary>
        Task<RegistrationStatus> RegisterProgramOnline(AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken, User user = null);

        void RegisterProgramOffline(AppInformation appInformation, string unlockKey = null);

        bool GotRegisteredAlready(AppInformation appInformation);

        Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);

        Task<bool> IsLicenseValid(AppInformation appInformation);

        Task<LicenseResponse> ActivateLicense(string key, AppInformation appInformation);
    }
}
