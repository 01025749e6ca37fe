using TordeLio.Abstractions.Services;
using CytaLin.Commons.Interfaces;

namespace TordeLio.Abstractions.Interfaces;

/// <summary>
/// Interface to (optionally) provide dependencies to dialog instances.
/// </summary>
public interface IDialogBuilderDependencyProvider
{
    /// <summary>
    /// The log that gets injected into the dialog instance (needed for debugging).
    /// </summary>
    ICytaLin Log { get; }
    
    /// <summary>
    /// The texts factory, that gets injected into the dialog instance (needed to resolve res. keys).
    /// </summary>
    DialogTextsFactory TextFactory { get; }
}
