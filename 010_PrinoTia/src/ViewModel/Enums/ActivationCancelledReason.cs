namespace PrinoTia.ViewModel.Enums
{
    /// <summary>
    /// Why the activation polling was stopped.
    /// </summary>
    public enum ActivationCancelledReason
    {
        None,
        ChangeEmailAddress
    }
}
