using System;
using AlbeLix.Helpers;

namespace PrinoTia.Model.Providers
{
    /// <summary>
    /// The clock of the registration (first start, trial and licence days), in UTC.
    /// </summary>
    public class RegistrationTimeProvider
    {
        public virtual DateTime UtcNow => DateTimeProvider.UtcNow;
    }
}
