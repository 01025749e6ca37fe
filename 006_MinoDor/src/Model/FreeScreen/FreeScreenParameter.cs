/*
 * Free-screen parameters, adding nothing to the inherited feature-screen fields.
 */
namespace MinoDor.Model.FreeScreen
{
    public class FreeScreenParameter : FeatureScreenParameter
    {
        public FreeScreenParameter()
        {
        }
    }
}
