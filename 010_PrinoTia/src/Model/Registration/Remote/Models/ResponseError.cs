/*
 * Error details in an activation reply's meta. The service casts Code to ActivationLinkErrorCode,
 * uses Message as the technical text and passes CustomerMessage on for the user.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class ResponseError
    {
        /// <summary>
        /// Gets or sets a value Code
        /// </summary>
        [JsonPropertyName("code")]
        public int Code { get; set; }

        /// <summary>
        /// Gets or sets a value Message
        /// </summary>
        [JsonPropertyName("message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets a value CustomerMessage
        /// </summary>
        [JsonPropertyName("customerMessage")]
        public string CustomerMessage { get; set; }
    }
}
