namespace PrinoTia.Model.Registration.Remote.Enums
{
    /// <summary>
    /// Error code in an activation reply's meta.
    /// </summary>
    public enum ActivationLinkErrorCode
    {
        None,
        Error
    }
}
