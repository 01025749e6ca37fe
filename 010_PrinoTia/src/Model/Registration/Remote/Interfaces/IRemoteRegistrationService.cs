using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration.Remote.Interfaces
{
    /// <summary>
    /// The registration service: activation state of an address and the activation e-mail.
    /// </summary>
    public interface IRemoteRegistrationService
    {
        Task<IsUserInNewsletterResponse> IsUserInNewsletter(string eMail, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);
        Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);
    }
}
