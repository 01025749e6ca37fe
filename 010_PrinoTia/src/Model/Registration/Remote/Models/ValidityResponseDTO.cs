/*
 * Full body of a license validity reply: meta status, validity entries and actions.
 * LicenseResponse reads only the first Data entry, and null or empty Data gives no runtime.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class ValidityResponseDTO
    {
        /// <summary>
        /// Gets or sets a value Meta
        /// </summary>
        [JsonPropertyName("meta")]
        public MetaDTO Meta { get; set; }

        /// <summary>
        /// Gets or sets a value Data
        /// </summary>
        [JsonPropertyName("data")]
        public ValidityDTO[] Data { get; set; }

        /// <summary>
        /// Gets or sets a value Actions
        /// </summary>
        [JsonPropertyName("actions")]
        public ActionsDTO[] Actions { get; set; }
    }
}
