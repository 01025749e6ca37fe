namespace TordeLio.Abstractions.Extensions;

/// <summary>
/// A dialog taking a reference or value type input
/// </summary>
public interface IDialogInputReceiver<in T>
{
    /// <summary>
    /// Sets the dialog source on instance 
    /// (could be used to set the input value per dependecy injection (e.g. inside an viewmodel object).
    /// </summary>
    /// <param name="input">The input value.</param>
    void SetInput(T input);
}
