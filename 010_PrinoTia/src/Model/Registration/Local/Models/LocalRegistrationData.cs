using System;
using System.Collections.Generic;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Enums;

namespace PrinoTia.Model.Registration.Local.Models
{
    /// <summary>
    /// Content of the ".programData" file: the user, shared by the company's programs, and one
    /// entry per program.
    /// </summary>
    public class LocalRegistrationData
    {
        public User User { get; set; }

        public List<ProgramRegistration> ProgramRegistrations { get; set; } = new List<ProgramRegistration>();
    }

    /// <summary>
    /// One program's first start (trial) and registration state.
    /// </summary>
    public class ProgramRegistration
    {
        public int AppId { get; set; }

        public DateTime FirstStart { get; set; }

        public RegistrationStatus Status { get; set; } = RegistrationStatus.Unregistered;

        public string UnlockKey { get; set; }
    }
}
