using System.Threading.Tasks;

namespace PrinoTia.Model.Providers.Interfaces
{
    /// <summary>
    /// Checks an e-mail address: its syntax and, when asked, that its domain takes mail.
    /// </summary>
    public interface IEmailValidationProvider
    {
        Task<bool> IsEmailValid(string email, bool checkMailDomain);
    }
}
