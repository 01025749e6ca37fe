/*
 * Outcomes of a metadata check; Unknown is the zero default.
 */
namespace MinoDor.Model.Enums
{
    public enum MetaDataCheckResult
    {
        Unknown,
        FileMissing,
        WrongAppId,
        InvalidVersion,
        Success,
    }
}
