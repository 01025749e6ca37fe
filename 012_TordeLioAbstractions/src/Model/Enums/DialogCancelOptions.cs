namespace TordeLio.Abstractions.Model.Enums;

/// <summary>
/// Provides descriptions for the different cancellation / don't show behaviors for dialogs.
/// </summary>
[System.Flags]
public enum DialogCancelOptions
{
    /// <summary>
    /// The dialog has no cancel options (if 'don't show again' is not set, it will stay open until asked actioned).
    /// </summary>
    None = 0,
    
    /// <summary>
    /// The dialog can be cancelled anytime the user likes (using the close cross or hitting esc).
    /// </summary>
    Cancel = 1,
    
    /// <summary>
    /// The dialog can be suppressed (user not te be asked again) anytime the user likes (using the close cross or hitting esc).
    /// </summary>
    Close = 2
}
