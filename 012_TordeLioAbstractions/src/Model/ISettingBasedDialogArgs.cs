using AlbeLix.Helpers;

namespace TordeLio.Abstractions.Model;

/// <summary>
/// Interface for dialogs that represent app settings by a property.
/// </summary>
public interface ISettingBasedDialogArgs<T>
{
    /// <summary>
    /// An accessor, that provides (and allows to set) the value to the setting to change.
    /// </summary>
    Accessor<T> SettingAccessor { get; }
}
