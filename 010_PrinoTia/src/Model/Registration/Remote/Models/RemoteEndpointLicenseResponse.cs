/*
 * Pairs an HTTP status, stored as its integer (HttpStatusCode.OK becomes 200), with the validity
 * body. JsonInclude makes System.Text.Json serialize both properties despite their private
 * setters.
 */
using System;
using System.Net;
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class RemoteEndpointLicenseResponse
    {
        [JsonInclude]
        public int ResponseCode { get; private set; }

        [JsonInclude]
        public ValidityResponseDTO Content { get; private set; }

        public RemoteEndpointLicenseResponse(HttpStatusCode statusCode, ValidityResponseDTO content)
        {
            ResponseCode = Convert.ToInt32(statusCode);
            Content = content;
        }
    }
}
