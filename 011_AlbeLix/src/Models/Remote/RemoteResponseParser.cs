/*
 * Turns a RestSharp reply into a RemoteEndpointResponse that holds the numeric status code and the
 * JSON text of the reply's "meta" and "data" members. A null reply becomes status 500 with both
 * parts empty.
 */
using System;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using AlbeLix.Models.Remote.Models;
using RestSharp;

namespace AlbeLix.Models.Remote
{
    public static class RemoteResponseParser
    {
        public static RemoteEndpointResponse Parse(RestResponse rawRestResponse)
        {
            var meta = string.Empty;
            var data = string.Empty;

            if (rawRestResponse is null)
                return new RemoteEndpointResponse(Convert.ToInt32(HttpStatusCode.InternalServerError), meta, data);

            var rawContents = rawRestResponse.Content;
            var statusCode = rawRestResponse.StatusCode;

            try
            {
                // Any failure leaves both parts empty and keeps the real status code. This covers
                // content that is not JSON, a JSON null, or a top-level array.
                var jsonObj = JsonNode.Parse(rawContents);

                JsonNode jsonMeta = jsonObj["meta"];
                JsonNode jsonData = jsonObj["data"];

                meta = jsonMeta is null ? string.Empty : JsonSerializer.Serialize(jsonMeta);
                data = jsonData is null ? string.Empty : JsonSerializer.Serialize(jsonData);
            }
            catch
            {
                meta = string.Empty;
                data = string.Empty;
            }

            // An empty object or array counts as absent. For example, {"meta":{},"data":[1]} gives
            // Meta "" and Data "[1]".
            if (string.Equals(meta, "{}") || string.Equals(meta, "[]")) meta = string.Empty;
            if (string.Equals(data, "{}") || string.Equals(data, "[]")) data = string.Empty;

            return new RemoteEndpointResponse(Convert.ToInt32(statusCode), meta, data);
        }
    }
}
