/*
 * Trial feature state; NOTEXPIRED and EXPIRED alias Active and Inactive.
 */
namespace MinoDor.Model.Enums
{
    public enum TrialFeatureState
    {
        None,
        Active,
        Inactive,
        NOTEXPIRED = Active,
        EXPIRED = Inactive,
    }
}
