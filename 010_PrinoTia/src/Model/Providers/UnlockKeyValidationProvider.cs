using PrinoTia.Model.Providers.Interfaces;

namespace PrinoTia.Model.Providers
{
    /// <summary>
    /// The unlock key scheme is not part of this code, so no key is accepted: the check stays in
    /// force and offline unlocking is refused.
    /// </summary>
    public class UnlockKeyValidationProvider : IUnlockKeyValidationProvider
    {
        public bool ValidateUnlockKey(string appName, string key) => false;
    }
}
