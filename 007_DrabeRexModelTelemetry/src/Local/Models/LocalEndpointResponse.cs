/*
 * Holds one reply from a local endpoint: the numeric status code, meta and data as strings, and
 * the RestSharp header parameters, all set only through the constructor.
 */
using System.Collections.Generic;
using RestSharp;

namespace DrabeRex.Model.Telemetry.Local.Models;

public class LocalEndpointResponse
{
    public int ResponseCode { get; private set; }

    public string Meta { get; private set; }

    public string Data { get; private set; }

    public IList<Parameter> Headers { get; private set; }

    public LocalEndpointResponse(int responseCode, string meta, string data, IList<Parameter> headers)
    {
        ResponseCode = responseCode;
        Meta = meta;
        Data = data;
        Headers = headers;
    }
}
