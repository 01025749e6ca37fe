/*
 * Describes one call to a remote route: its values, an optional access token and optional extra
 * headers. Equality and hashing use the route, the token and the values, but ignore
 * AdditionalHeaders, so requests that differ only in headers are equal.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlbeLix.Models.Remote.Models
{
    public sealed class RemoteEndpointRequest
    {
        #region Constructors

        public RemoteEndpointRequest(string route, Dictionary<string, string> values,
            string accessToken = null, Dictionary<string, string> additionalHeaders = null)
        {
            AdditionalHeaders = additionalHeaders;
            Route = route;
            Values = values;
            AccessToken = accessToken;
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            var item = obj as RemoteEndpointRequest;
            if (item is null) return false;

            var valuesAreEqual = false;
            if (Values != null && item.Values != null)
            {
                // Key counts must match and each key's value must be equal by ordinal comparison.
                // Insertion order does not matter.
                valuesAreEqual = Values.Keys.Count == item.Values.Keys.Count &&
                    Values.Keys.All(k => item.Values.ContainsKey(k) &&
                    string.Equals(Values[k], item.Values[k]));
            }
            else
            {
                // Equal only when both are null. An empty dictionary and null are unequal.
                valuesAreEqual = Values == null && item.Values == null;
            }

            var routeIsEqual = string.Equals(Route, item.Route);
            var accessTokenIsEqual = string.Equals(AccessToken, item.AccessToken);

            return valuesAreEqual && routeIsEqual && accessTokenIsEqual;
        }

        public override int GetHashCode()
        {
            // With no route, no token and null values, the hash stays 13. Each present part
            // multiplies the hash by 7 and adds its own hash.
            var hash = 13;
            // Blank strings are skipped. Equal requests hold equal strings, so they still hash
            // alike.
            if (!string.IsNullOrWhiteSpace(Route)) hash = hash * 7 + Route.GetHashCode();
            if (!string.IsNullOrWhiteSpace(AccessToken)) hash = hash * 7 + AccessToken.GetHashCode();

            if (Values != null)
            {
                // Sorting by key gives the same hash for equal dictionaries filled in different
                // orders, which matches Equals.
                foreach (var kvp in Values.OrderBy(k => k.Key))
                {
                    hash = hash * 7 + kvp.Key.GetHashCode();
                    if (kvp.Value != null) hash = hash * 7 + kvp.Value.GetHashCode();
                }
            }

            return hash;
        }

        #endregion

        #region Properties

        public string Route { get; }
        public string AccessToken { get; }
        public Dictionary<string, string> Values { get; }
        public Dictionary<string, string> AdditionalHeaders { get; }

        #endregion
    }
}
