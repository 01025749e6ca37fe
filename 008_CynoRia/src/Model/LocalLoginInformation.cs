namespace CynoRia.Model;

/// <summary>
/// The stored login of one app: its subscription data and refresh token.
/// </summary>
public class LocalLoginInformation
{
    public LocalLoginInformation(int appId, SubscriptionData subscriptionData, string refreshToken)
    {
        AppId = appId;
        SubscriptionData = subscriptionData;
        RefreshToken = refreshToken;
    }

    public int AppId { get; }

    public SubscriptionData SubscriptionData { get; }

    public string RefreshToken { get; }
}
