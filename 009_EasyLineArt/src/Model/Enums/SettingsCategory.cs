/*
 * Sections of the settings view, chosen through SelectSettingsCategory messages.
 */
namespace EasyLineArt.Model.Enums;

public enum SettingsCategory
{
    General,
    Subscription,
    Support,
    About
}
