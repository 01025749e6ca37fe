/*
 * Error object inside MetaDTO of a validity response, mapped from lowercase JSON names: a numeric
 * code, a technical message and a message meant for the customer.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class ErrorDTO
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
