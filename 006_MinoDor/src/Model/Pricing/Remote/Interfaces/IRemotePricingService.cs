/*
 * Async pricing source; DiscountAndUrlHelper calls the same-named methods on
 * RemotePricingService.Instance and keeps only Ready replies.
 */
using AlbeLix.Models;
using MinoDor.Model.Pricing.Remote.Models;
using System.Threading.Tasks;

namespace MinoDor.Model.Pricing.Remote.Interfaces
{
    public interface IRemotePricingService
    {
        Task<PriceInformationResponse> GetPriceInformationAsync(AppInformation appInformation);

        Task<OfferPriceInformationResponse> GetOfferPriceInformationAsync(AppInformation appInformation);
    }
}
