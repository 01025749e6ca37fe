/*
 * Request value object whose equality depends on the route and the contents of Values.
 */
using System.Collections.Generic;
using System.Linq;

namespace DrabeRex.Model.Telemetry.Local.Models;

public class LocalEndpointRequest
{
    public string Route { get; }

    public string AccessToken { get; }

    public Dictionary<string, string> Values { get; }

    public LocalEndpointRequest(string route, Dictionary<string, string> values, string accessToken = null)
    {
        Route = route;
        Values = values;
        AccessToken = accessToken;
    }

    public override bool Equals(object obj)
    {
        if (obj is not LocalEndpointRequest data) return false;
        // Values match when both are null, or both hold the same keys with equal values. E.g. {a:
        // 1} equals {a: 1} but not {a: 2} or {a: 1, b: 2}. AccessToken is not compared.
        var valuesMatch = Values != null && data.Values != null
            ? Values.Keys.Count == data.Values.Keys.Count &&
            Values.Keys.All(k => data.Values.ContainsKey(k) && string.Equals(Values[k], data.Values[k]))
            : Values == null && data.Values == null;
        var routesMatch = string.Equals(Route, data.Route);
        return valuesMatch && routesMatch;
    }

    public override int GetHashCode()
    {
        // Starts at 13 and folds in each present part as hash * 7 + part, so with only a route the
        // result is 91 + Route.GetHashCode().
        var hash = 13;
        if (!string.IsNullOrWhiteSpace(Route)) hash = (hash * 7) + Route.GetHashCode();
        if (Values != null) hash = (hash * 7) + Values.Aggregate(0, (acc, kv) => acc ^ ((Values.Comparer.GetHashCode(kv.Key) * 31) + (kv.Value?.GetHashCode() ?? 0)));

        return hash;
    }
}
