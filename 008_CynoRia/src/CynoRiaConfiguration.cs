using System;
using System.Net.Http;
using AlbeLix.Helpers;
using CynoRia.Interfaces;

namespace CynoRia;

/// <summary>
/// Configuration of one app: its id and SSO client, the defaults of the login flow and the clients of the token and
/// licence servers.
/// </summary>
public class CynoRiaConfiguration : ICynoRiaConfiguration
{
    public CynoRiaConfiguration(int appId, string appName, string clientId, string clientSecret)
    {
        AppId = appId;
        AppName = appName;
        ClientId = clientId;
        ClientSecret = clientSecret;
    }

    public int AppId { get; }
    public string AppName { get; }
    public string ClientId { get; }
    public string ClientSecret { get; }
    public string GrantType { get; } = "password";
    public string Scope { get; } = "openid offline_access license";
    public int MaxRetry { get; } = 3;
    public int MaxOfflineDays { get; } = 7;

    /// <summary>
    /// BaseAddress is the token endpoint; the revocation endpoint is resolved relative to it.
    /// </summary>
    public HttpClient AuthHttpClient { get; } = new HttpClient { BaseAddress = new Uri(RemoteHostSetting.Resolve("https://login-api.obrotia.de/connect/token")) };

    public HttpClient LicenseHttpClient { get; } = new HttpClient { BaseAddress = new Uri(RemoteHostSetting.Resolve("https://program-api.obrotia.de/")) };
}
