using System.Threading.Tasks;
using TordeLio.Abstractions.Model;

namespace TordeLio.Abstractions.Services;

/// <summary>
/// The final builder stage, that shows the configured dialog.
/// </summary>
/// <typeparam name="TNextStage">The next builder stage type.</typeparam>
/// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
public interface IFinalDialogBuilderStage<TNextStage, TSetting> : IDialogBuilderStage<TNextStage, TSetting>
    where TNextStage : IDialogBuilderStage<TNextStage, TSetting>
    where TSetting : struct
{
    /// <summary>
    /// Builds and shows up the specified dialog. If dialog result is null the user has left the dialog without making a choice.
    /// The async method ends when the user finally made a choice.
    /// </summary>
    /// <returns>The user's choice.</returns>
    Task<TSetting?> ShowAsync();
}
