/*
 * Message that asks for a switch to the given settings section.
 */
using EasyLineArt.Model.Enums;

namespace EasyLineArt.Model.Messages;

public sealed class SelectSettingsCategory(SettingsCategory category)
{
    public SettingsCategory Category { get; } = category;
}
