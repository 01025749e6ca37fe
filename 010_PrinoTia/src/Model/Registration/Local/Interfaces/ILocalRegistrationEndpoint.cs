using PrinoTia.Model.Registration.Local.Models;

namespace PrinoTia.Model.Registration.Local.Interfaces
{
    /// <summary>
    /// Reads and writes the local registration and licence files.
    /// </summary>
    public interface ILocalRegistrationEndpoint
    {
        LocalLicenseData ReadLicenseData();
        LocalRegistrationData ReadRegistrationData();
        void Write(LocalRegistrationData data);
        void Write(LocalLicenseData data);
    }
}
