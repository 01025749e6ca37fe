using System.Threading.Tasks;
using CynoRia.Enums;
using CynoRia.Model;

namespace CynoRia.Interfaces;

/// <summary>
/// Interface to assist in event handling of the client. The client application can register
/// an object that implements this interface to listen for events in when using the
/// login manager.
/// </summary>
public interface ICynoRiaEventHandler
{
    /// <summary>
    /// Event triggered when the customer's subscription is about to become invalid and the
    /// client app is asked if it wishes to continue upcoming days working with no subscription.
    /// The client can return true to indicate that the user wishes to continue (as default the
    /// user will disconnect if the yes response is not returned or the user cancels).
    /// </summary>
    /// <returns>True when the client wishes to continue past the grace period.</returns>
    Task<bool?> OnSubscriptionExpiredWarningAsync();
    
    /// <summary>
    /// Returns a nullable answer like the subscription warning, so null (the dialog was cancelled)
    /// must be handled apart from false.
    /// </summary>
    Task<bool?> OnNoNetworkWarningAsync();
    
    /// <summary>
    /// Triggered when the client is asked to exit and shutdown.
    /// </summary>
    void OnShutdownRequested();
    
    /// <summary>
    /// Event triggered when the connection state has changed.
    /// </summary>
    /// <param name="connectionState">New state.</param>
    void OnConnectionStateChanged(ConnectionState connectionState);
    
    /// <summary>
    /// Event triggered when the subscription data has changed, and the client may wish to display
    /// the customer's information to the user.
    /// </summary>
    /// <param name="subscriptionData">New subscription data.</param>
    void OnSubscriptionDataChanged(SubscriptionData subscriptionData);
    
    /// <summary>
    /// Event triggered when the login result has changed, indicating if the login succeeded or there was
    /// an issue that could be displayed to the user.
    /// </summary>
    /// <param name="loginResult">New login result.</param>
    void OnLoginResultChanged(LoginResult loginResult);
}
