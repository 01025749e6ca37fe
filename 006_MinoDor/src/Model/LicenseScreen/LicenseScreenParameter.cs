/*
 * Screen parameter that adds a DaysLeft count for the license screen.
 */
namespace MinoDor.Model.LicenseScreen
{
    public class LicenseScreenParameter : ScreenParameterBase
    {
        public int DaysLeft { get; set; }
    }
}
