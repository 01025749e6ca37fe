using AlbeLix.Models;
using MinoDor.Model.Interfaces;
using AbLanguage.Interface;
using System.Windows;

namespace MinoDor.Model
{
    public class ScreenParameterBase : IPriceInformation
    {
        /// <summary>
        /// The app information
        /// </summary>
        public AppInformation AppInformation { get; set; }

        /// <summary>
        /// The language
        /// </summary>
        public ILanguage Language { get; set; }
        
        /// <summary>
        /// The window startup location
        /// (default = CenterOwner)
        /// </summary>
        public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterOwner;
        
        /// <summary>
        /// The website link (used as override eg. in the expiration preventer)
        /// </summary>
        public string OverrideWebsiteLink { get; set; }

        /// <summary>
        /// THe product price (used as override eg. in the expiration preventer)
        /// </summary>
        public double OverridePrice { get; set; }
        
        /// <summary>
        /// The logo icon key
        /// </summary>
        public string LogoIconKey { get; set; }
    }
}
