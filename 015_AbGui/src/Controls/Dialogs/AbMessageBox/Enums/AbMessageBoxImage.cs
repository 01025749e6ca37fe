namespace AbGui.Controls.Dialogs.AbMessageBox.Enums
{
    /// <summary>
    /// The icon shown beside a message box text.
    /// </summary>
    public enum AbMessageBoxImage
    {
        Error,
        Information
    }
}
