/*
 * Meta block of an activation reply; the service reads an error reply only when status is false.
 */
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class ResponseMeta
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
        public ResponseError Error { get; set; }

        public ResponseMeta()
        {
            // Error starts non-null, so a meta without an "error" key yields code 0 and null
            // texts; only an explicit JSON null clears it.
            Error = new ResponseError();
        }
    }
}
