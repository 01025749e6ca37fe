/*
 * Immutable outcome of an activation request: status, error code, a technical and a customer
 * message, plus the e-mail and language echoed on success. The JsonConstructor lets
 * System.Text.Json rebuild it by matching parameter names to properties.
 */
using AlbeLix.Models.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Enums;
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class SendActivationLinkResponse : IResponse
    {
        [JsonInclude]
        public ActivationLinkStatus ActivationLinkStatus { get; private set; }

        [JsonInclude]
        public ActivationLinkErrorCode ActivationLinkErrorCode { get; private set; }

        public string CustomerMessage { get; }

        public string Message { get; }

        public string UserEmail { get; }

        public string Language { get; }

        [JsonConstructor]
        public SendActivationLinkResponse(ActivationLinkStatus activationLinkStatus, ActivationLinkErrorCode activationLinkErrorCode, string message, string customerMessage, string userEmail, string language)
        {
            ActivationLinkErrorCode = activationLinkErrorCode;
            ActivationLinkStatus = activationLinkStatus;
            Message = message;
            CustomerMessage = customerMessage;
            UserEmail = userEmail;
            Language = language;
        }

        /// <summary>
        /// Leaves out UserEmail and Language, showing only the status and error details.
        /// </summary>
        public override string ToString()
            => $"Status : {ActivationLinkStatus}, Code: {ActivationLinkErrorCode}, Message: {Message}, CustomerMessage: {CustomerMessage}";

    }
}
