using System;
using System.Collections.Generic;

namespace PrinoTia.Model.Registration.Local.Models
{
    /// <summary>
    /// Content of the ".licenseData" file: the activated licence of each program.
    /// </summary>
    public class LocalLicenseData
    {
        public List<ProgramLicense> Licenses { get; set; } = new List<ProgramLicense>();
    }

    /// <summary>
    /// An activated licence key; ExpireDate null means it never expires.
    /// </summary>
    public class ProgramLicense
    {
        public int AppId { get; set; }

        public string LicenseKey { get; set; }

        public DateTime? ExpireDate { get; set; }
    }
}
