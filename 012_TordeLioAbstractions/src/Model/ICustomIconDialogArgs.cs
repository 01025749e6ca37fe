namespace TordeLio.Abstractions.Model;

/// <summary>
/// Interface for dialogs that allow to show a custom color / icon.
/// </summary>
public interface ICustomIconDialogArgs
{
    /// <summary>
    /// The value for the key of the style resource to use as custom appearance for the dialog.
    /// </summary>
    string CustomIconKey { get; }
}
