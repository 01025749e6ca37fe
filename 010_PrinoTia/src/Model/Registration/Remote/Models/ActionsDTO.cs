/*
 * JSON shape of one entry in a validity response's actions array, pairing a type string with a
 * URL.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class ActionsDTO
    {
        /// <summary>
        /// Gets or sets a value Type
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets a value URL
        /// </summary>
        [JsonPropertyName("url")]
        public string Url { get; set; }
    }
}
