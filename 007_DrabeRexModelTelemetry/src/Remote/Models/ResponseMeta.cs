/*
 * JSON shape of a reply's "meta" object: a status flag and an error with code, message and
 * customer message.
 */
using System.Text.Json.Serialization;

namespace DrabeRex.Model.Telemetry.Remote.Models;

public class ResponseError
{
    [JsonPropertyName("code")]
    public int Code { get; set; }
    [JsonPropertyName("message")]
    public string Message { get; set; }
    [JsonPropertyName("customerMessage")]
    public string CustomerMessage { get; set; }
}

public class ResponseMeta
{
    [JsonPropertyName("status")]
    public bool Status { get; set; }

    [JsonPropertyName("error")]
    public ResponseError Error { get; set; }

    public ResponseMeta()
    {
        // Error starts non-null, so it stays an empty ResponseError when the JSON has no error
        // key.
        Error = new ResponseError();
    }
}
