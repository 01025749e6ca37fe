/*
 * Result of the newsletter check. The constructor sets only the status, so CustomerMessage and
 * Message always stay null.
 */
using AlbeLix.Models.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Enums;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class IsUserInNewsletterResponse : IResponse
    {
        public UserInNewsletterStatus UserInNewsletterStatus { get; }

        public string CustomerMessage { get; }

        public string Message { get; }

        public IsUserInNewsletterResponse(UserInNewsletterStatus status)
        {
            UserInNewsletterStatus = status;
        }
    }
}
