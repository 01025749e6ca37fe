namespace PrinoTia.Model.Providers.Interfaces
{
    /// <summary>
    /// Checks an offline unlock key for a program.
    /// </summary>
    public interface IUnlockKeyValidationProvider
    {
        bool ValidateUnlockKey(string appName, string key);
    }
}
