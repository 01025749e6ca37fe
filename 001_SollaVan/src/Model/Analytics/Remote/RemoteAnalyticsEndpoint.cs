/*
 * Empty class implementing IRemoteAnalyticsEndpoint; it declares no members of its own.
 */
namespace SollaVan.Model.Analytics.Remote
{
    public class RemoteAnalyticsEndpoint : Interfaces.IRemoteAnalyticsEndpoint
    {
    }
}
