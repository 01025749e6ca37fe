/*
 * Contract exposing settable app information, language, override price and override website link.
 */
using AlbeLix.Models;
using AbLanguage.Interface;

namespace MinoDor.Model.Interfaces
{
    public interface IPriceInformation
    {
        AppInformation AppInformation { get; set; }
        ILanguage Language { get; set; }
        double OverridePrice { get; set; }
        string OverrideWebsiteLink { get; set; }
    }
}
