namespace PrinoTia.Model.Registration.Enums
{
    /// <summary>
    /// Registration state of the program. Ok and LightRegistrationNeeded are MinoDor's names.
    /// </summary>
    public enum RegistrationStatus
    {
        Registered,
        Unregistered,
        WaitingForActivation,
        Expired,

        Ok = Registered,
        LightRegistrationNeeded = WaitingForActivation
    }
}
