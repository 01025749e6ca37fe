using PrinoTia.Model.Models;

namespace PrinoTia.Model.Registration.Local.Interfaces
{
    /// <summary>
    /// The locally stored user.
    /// </summary>
    public interface ILocalRegistrationService
    {
        User GetLocalUser();
        void SetLocalUser(User user);
    }
}
