using TordeLio.Abstractions.Model.Enums;

namespace TordeLio.Abstractions.Model;

/// <summary>
/// Interface for dialogs that express their cancelability through a CancelOptions property.
/// </summary>
public interface ICancellableDialogArgs
{
    /// <summary>
    /// The dialogs value for how / whether it should be cancellable.
    /// </summary>
    DialogCancelOptions CancelOptions { get; }
}
