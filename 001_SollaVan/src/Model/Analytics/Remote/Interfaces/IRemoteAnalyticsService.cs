/*
 * Contract for the remote side that AnalyticsManager forwards Identify calls to.
 */
namespace SollaVan.Model.Analytics.Remote.Interfaces
{
    public interface IRemoteAnalyticsService
    {
        void Identify(string userEmail);
    }
}
