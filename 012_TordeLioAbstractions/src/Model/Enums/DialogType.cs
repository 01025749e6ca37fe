namespace TordeLio.Abstractions.Model.Enums;

/// <summary>
/// Provides the dialog types, that determine UI appearance.
/// </summary>
public enum DialogType
{
    /// <summary>
    /// A neutral dialog (default from more or less neutral colors).
    /// </summary>
    Neutral,
    
    /// <summary>
    /// An info dialogs style.
    /// </summary>
    Info,
    
    /// <summary>
    /// An warning dialogs style (normally in yellow).
    /// </summary>
    Warning,
    
    /// <summary>
    /// An dialog with errors style (normally in red).
    /// </summary>
    Error,
    
    /// <summary>
    /// A dialog that expresses an decision.
    /// </summary>
    Confirmation,
    
    /// <summary>
    /// A specific custom styled dialog.
    /// </summary>
    Custom
}
