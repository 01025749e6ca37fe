/*
 * Holds the result of a remote call: the numeric status code, the meta and data JSON text (empty
 * when absent) and the response headers.
 */
using System.Collections.Generic;
using System.Linq;
using RestSharp;

namespace AlbeLix.Models.Remote.Models
{
    public sealed class RemoteEndpointResponse
    {
        #region Constructors

        public RemoteEndpointResponse(
            int responseCode, string meta, string data, IEnumerable<HeaderParameter> headers = null)
        {
            ResponseCode = responseCode;
            Meta = meta;
            Data = data;
            // Headers is never null, because a null argument becomes an empty sequence.
            // RetryAfterDateTime alone stays settable.
            Headers = headers ?? Enumerable.Empty<HeaderParameter>();
        }

        #endregion

        #region Properties

        public int ResponseCode { get; }
        public string Meta { get; }
        public string Data { get; }
        public IEnumerable<HeaderParameter> Headers { get; }
        public object RetryAfterDateTime { get; set; }

        #endregion
    }
}
