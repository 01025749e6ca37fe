using System.Threading.Tasks;
using TordeLio.Abstractions.Model;

namespace TordeLio.Abstractions.Interfaces;

/// <summary>
/// A service interface for handling dialog operations.
/// </summary>
public interface IDialogService
{
    /// <summary>
    /// Shows a confirmation dialog with a result of the given type.
    /// </summary>
    /// <param name="texts">The texts to be displayed in the dialog.</param>
    /// <param name="confirmationArgs">The arguments for the confirmation dialog.</param>
    /// <typeparam name="T">The return type of the decision.</typeparam>
    /// <returns>The value of the dialog result.</returns>
    Task<T?> ShowConfirmationAsync<T>(
        DialogTexts texts,
        ConfirmationDialogArgs<T> confirmationArgs
    ) where T : struct;

    /// <summary>
    /// Shows an alert dialog with a boolean result.
    /// </summary>
    /// <param name="texts">The texts to be displayed in the dialog.</param>
    /// <param name="args">The arguments for the alert dialog.</param>
    /// <returns>The value of the dialog result.</returns>
    Task<bool?> ShowAlertAsync(
        DialogTexts texts,
        DialogArgs? args = null
    );
}
