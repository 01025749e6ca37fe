using AlbeLix.Helpers;

namespace TordeLio.Abstractions.Model;

/// <summary>
/// Interface for dialogs that allow to suppress their appearance in the future.
/// </summary>
public interface ISuppressibleDialogArgs
{
    /// <summary>
    /// An Accessor to the flag that lets the dialog appear or stay silent.
    /// </summary>
    Accessor<bool> DontShowAgainAccessor { get; }
}
