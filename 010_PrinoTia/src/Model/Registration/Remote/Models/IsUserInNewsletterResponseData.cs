/*
 * Body of a 200 newsletter reply; a missing "enabled" field leaves Enabled false, which counts as
 * not subscribed.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class IsUserInNewsletterResponseData
    {
        /// <summary>
        /// Gets or sets a value Enabled
        /// </summary>
        [JsonPropertyName("enabled")]
        public bool Enabled { get; set; }
    }
}
