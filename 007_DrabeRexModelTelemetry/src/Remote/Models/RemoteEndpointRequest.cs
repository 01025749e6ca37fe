/*
 * One call to the telemetry endpoint: a route plus either form values or a JSON batch payload.
 * RemoteTelemetryEndpoint sends Values when set and Payload only otherwise, throws when both are
 * null, and ignores AccessToken in favour of its own token.
 */
using System.Collections.Generic;
using AlbeLix.Helpers;
using DrabeRex.Model.Telemetry.Local.Models;

namespace DrabeRex.Model.Telemetry.Remote.Models
{
    public class RemoteEndpointRequest
    {
        public string Route { get; }

        public string AccessToken { get; }

        public Dictionary<string, string> Values { get; }

        public List<LocalTelemetryEventData> Payload { get; }

        public RemoteEndpointRequest(string route, Dictionary<string, string> values, List<LocalTelemetryEventData> payload = null, string accessToken = null)
        {
            Route = route;
            Values = values;
            Payload = payload;
            AccessToken = accessToken;
        }
    }
}
