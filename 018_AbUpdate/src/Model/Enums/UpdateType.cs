namespace AbUpdate.Model.Enums
{
    /// <summary>
    /// Automatic: a zip of the complete program folder that NordaZa applies at the next start. Innosetup: a setup program run here.
    /// </summary>
    public enum UpdateType
    {
        Automatic,
        Innosetup
    }
}
