/*
 * Pricing status whose values mirror HTTP status codes; Unknown (0) is the default.
 */
namespace MinoDor.Model.Pricing.Remote.Enums
{
    public enum PriceStatus
    {
        Unknown = 0,
        Ready = 200,
        Unauthorized = 403,
        ProductNotFound = 404,
        TooManyRequests = 429,
        ServerError = 500,
        ServerMaintenance = 503
    }
}
