namespace SollaVan.Model.Analytics.Remote.Interfaces
{
    /// <summary>
    /// Marker for the remote analytics endpoint; it has no members.
    /// </summary>
    public interface IRemoteAnalyticsEndpoint
    {
    }
}
