using System.Runtime.InteropServices.ComTypes;
using System.Text.Json.Serialization;
using AlbeLix.Models.Enums;

namespace AlbeLix.Interfaces;

public interface ISettings
{
    string Language { get; set; }

    //Careful: When using double? with Regional settings to be comma and not a dot ",", reading ini file as double? raises an exception. It has to be manually parsed from string.
    double Version { get; set; }

    bool IsAutomaticUpdateEnabled { get; set; }

    double? MainWindowWidth { get; set; }

    double? MainWindowHeight { get; set; }

    double? MainWindowLeft { get; set; }
        
    double? MainWindowTop { get; set; }

    bool IsMainWindowMaximized { get; set; }

    bool IsFirstStart { get; set; }

    bool IsExpired { get; set; }

    bool ReplaceSettingsOnRestart { get; set; }

    ApplicationType LastApplicationType { get; set; }

    bool SubscriptionActivatedScreenShown { get; set; }

    void Save();
}
