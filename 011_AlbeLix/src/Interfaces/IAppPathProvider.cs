using AlbeLix.Models;

namespace AlbeLix.Interfaces;

/// <summary>
/// Optional arguments fall back to the main application's company and name.
/// </summary>
public interface IAppPathProvider
{
    /// <summary>
    /// Gets the application startup path.
    /// </summary>
    string GetApplicationPath();

    /// <summary>
    /// Gets the application local APPDATA folder.<br/>
    /// Example: "Users/username/AppData/Local/Company/Application"<br/>
    /// If no values provided, the main application will be parsed.
    /// </summary>
    /// <param name="appInformation">The app information</param>
    string GetApplicationLocalAppDataPath(AppInformation appInformation = null);

    /// <summary>
    /// Gets the settings JSON file path from the app local appdata folder.
    /// If no values provided, the main application will be parsed.
    /// </summary>
    /// <param name="companyName">The company name</param>
    /// <param name="appName">the app name</param>
    string GetApplicationJsonSettingsPath(string companyName = null,string appName = null);

    /// <summary>
    /// Gets the NordaZa path from the suite root folder.
    /// If no values provided, the main application will be parsed.
    /// </summary>
    /// <param name="includeFileName">Should the NordaZa filename be included in the result ?</param>
    /// <param name="appInformation">The app information</param>
    string GetNordaZaPath(bool includeFileName = true, AppInformation appInformation = null);

    /// <summary>
    /// Gets the company local APPDATA folder.
    /// If no values provided, the main application will be parsed.
    /// </summary>
    /// <param name="companyName">The Company to parse</param>
    string GetCompanyLocalAppDataPath(string companyName = null);
}
