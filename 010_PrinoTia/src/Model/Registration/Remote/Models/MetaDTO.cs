/*
 * Meta block of a validity response: a status flag and an error object, which, unlike in
 * ResponseMeta, is null when the JSON has none.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class MetaDTO
    {
        /// <summary>
        /// Gets or sets a value Status
        /// </summary>
        [JsonPropertyName("status")]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets a value Error
        /// </summary>
        [JsonPropertyName("error")]
        public ErrorDTO Error { get; set; }
    }
}
