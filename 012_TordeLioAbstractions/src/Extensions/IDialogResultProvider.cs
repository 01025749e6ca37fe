namespace TordeLio.Abstractions.Extensions;

/// <summary>
/// A dialog that provides a result (e.g. with a CommonDialog.Result property)
/// </summary>
public interface IDialogResultProvider<out T>
{
    /// <summary>
    /// (Internal) Access to the dialogs return value.
    /// </summary>
    T Result { get; }
}
