namespace TordeLio.Abstractions.Services;

/// <summary>
/// A stage of the dialog builder; the stage methods are extension methods (see <see cref="DialogBuilderStageExtensions"/>).
/// </summary>
/// <typeparam name="TNextStage">The next builder stage type.</typeparam>
/// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
public interface IDialogBuilderStage<TNextStage, TSetting>
    where TNextStage : IDialogBuilderStage<TNextStage, TSetting>
    where TSetting : struct
{
}

/// <summary>
/// The stage that sets the texts (WithTexts, FromBaseResource, FromResources).
/// </summary>
public interface IDialogBuilderTextSourceStage<TNextStage, TSetting> : IDialogBuilderStage<TNextStage, TSetting>
    where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
    where TSetting : struct
{
}

/// <summary>
/// The stage that sets the options (the With* methods) and shows the dialog.
/// </summary>
public interface IDialogBuilderOptionStage<TNextStage, TSetting> : IFinalDialogBuilderStage<TNextStage, TSetting>
    where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
    where TSetting : struct
{
}

/// <summary>
/// The text stage of alert dialogs.
/// </summary>
public interface IAlertDialogBuilderTextSourceStage : IDialogBuilderTextSourceStage<IAlertDialogBuilderOptionStage, bool>
{
}

/// <summary>
/// The option stage of alert dialogs.
/// </summary>
public interface IAlertDialogBuilderOptionStage : IDialogBuilderOptionStage<IAlertDialogBuilderOptionStage, bool>
{
}

/// <summary>
/// The text stage of confirmation dialogs.
/// </summary>
public interface IConfirmationDialogBuilderTextSourceStage<TSetting> : IDialogBuilderTextSourceStage<IConfirmationDialogBuilderOptionStage<TSetting>, TSetting>
    where TSetting : struct
{
}

/// <summary>
/// The option stage of confirmation dialogs (adds WithReferenceSetting).
/// </summary>
public interface IConfirmationDialogBuilderOptionStage<TSetting> : IDialogBuilderOptionStage<IConfirmationDialogBuilderOptionStage<TSetting>, TSetting>
    where TSetting : struct
{
}
