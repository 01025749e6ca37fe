using System.Diagnostics.CodeAnalysis;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;

namespace AlbeLix.Helpers;

/// <summary>
/// Adapter for <see cref="ApplicationPathHelper"/>.
///
/// This is a temporary workaround to make the path helper testable and can be removed once the app path provider is
/// used everywhere instead of the static path helper.
///
/// This is excluded from test coverage since creating the right circumstances for the path helper are hard and it is
/// only a temporary workaround.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class ApplicationPathHelperAdapter : IAppPathProvider
{
    private readonly AppInformation _appInformation;
    private readonly ICytaLin _log;

    public ApplicationPathHelperAdapter(ICytaLin log,
        AppInformation appInformation)
    {
        _log = log;
        _appInformation = appInformation;
    }

    /// <summary>
    /// A null argument falls back to the AppInformation given to the constructor.
    /// </summary>
    public string GetApplicationLocalAppDataPath(AppInformation appInformation = null)
    {
        appInformation ??= _appInformation;
        return ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
    }

    /// <summary>
    /// Each null name is replaced on its own, so one name can be given and the other taken from the
    /// stored AppInformation.
    /// </summary>
    public string GetApplicationJsonSettingsPath(string companyName = null, string appName = null)
    {
        companyName ??= _appInformation.CompanyName;
        appName ??= _appInformation.AppName;

        return ApplicationPathHelper.GetApplicationJsonSettingsPath(companyName, appName);
    }

    public string GetApplicationPath()
    {
        return ApplicationPathHelper.GetApplicationPath();
    }

    public string GetNordaZaPath(bool includeFileName = true, AppInformation appInformation = null)
    {
        appInformation ??= _appInformation;

        // The log from the constructor is passed on, so registry errors are logged during the
        // install folder lookup.
        return ApplicationPathHelper.GetNordaZaPath(appInformation, includeFileName, _log);
    }

    public string GetCompanyLocalAppDataPath(string companyName = null)
    {
        companyName ??= _appInformation.CompanyName;

        return ApplicationPathHelper.GetCompanyLocalAppDataPath(companyName);
    }
}
