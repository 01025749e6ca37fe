/*
 * Manages the stored login entries, keyed by app id, inside one LocalLoginData. Every call reads
 * the whole file through the endpoint, and a change to the entry list is written back at once. A
 * missing or unreadable file counts as no entries.
 */
using System.Linq;
using CytaLin.Commons.Interfaces;
using CynoRia.Interfaces;
using CynoRia.Model;

namespace CynoRia.Services;

/// <summary>
/// The stored login information per AppId; every change is written at once.
/// </summary>
public class LocalLoginService : ILocalLoginService
{
    private readonly ICytaLin _log;
    private readonly LocalLoginEndpoint _endpoint;

    public LocalLoginService(ICytaLin log, LocalLoginEndpoint endpoint)
    {
        _log = log;
        _endpoint = endpoint;
    }

    public LocalLoginInformation GetLoginInformation(int appId)
        => _endpoint.Read()?.Entries?.FirstOrDefault(e => e?.AppId == appId);

    public bool HasLoginInformation(int appId) => GetLoginInformation(appId) != null;

    public bool StoreLoginInformation(LocalLoginInformation data)
    {
        LocalLoginData loginData = _endpoint.Read() ?? new LocalLoginData();
        loginData.Entries ??= new();
        // Removing null entries and any entry with the same app id keeps at most one entry per
        // app. For example, storing app 1001 twice leaves one entry, the newer one.
        loginData.Entries.RemoveAll(e => e == null || e.AppId == data.AppId);
        loginData.Entries.Add(data);
        return _endpoint.Write(loginData);
    }

    public bool DeleteLoginInformation(int appId)
    {
        LocalLoginData loginData = _endpoint.Read();
        // When the file is missing or has no entry for the app, nothing is written and the call
        // reports success.
        if (loginData?.Entries == null || loginData.Entries.RemoveAll(e => e?.AppId == appId) == 0)
            return true;

        _log?.Debug($"Deleting login information of app {appId}");
        return _endpoint.Write(loginData);
    }
}
