/*
 * Elements of the trial view, Title through Divider, that a color can target.
 */
namespace MinoDor.View.Converters
{
    public enum TrialColorTarget
    {
        Title,
        MaxItems,
        ItemsLeft,
        ProgressBar,
        FeatureStateBadge,
        BuyPrice,
        Header,
        Divider
    }
}
