/*
 * Carries a support request for System.Text.Json, with fixed lowercase JSON names. The two enums
 * are written as their member names rather than numbers.
 */
namespace AlbeLix.Models
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    #endregion

    internal class SupportObject
    {
        [JsonPropertyName("email")]
        public string Email { get; set; }

        [JsonPropertyName("os")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public OsEnum Os { get; set; }

        [JsonPropertyName("version")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public VersionEnum Version { get; set; }

        [JsonPropertyName("product")]
        public int Product { get; set; }

        /// <summary>
        /// Starts empty, so it serializes as {} rather than null unless it is replaced.
        /// </summary>
        [JsonPropertyName("extra")]
        public Dictionary<string, string> Extras { get; set; } = new Dictionary<string, string>();
    }
}
