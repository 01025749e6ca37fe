using AlbeLix.Models;
using AbLanguage.Interface;

namespace MinoDor.Model
{
    public class FeatureScreenParameter : ScreenParameterBase
    {
        /// <summary>
        /// Feature 1 key
        /// </summary>
        public string Feature1Key { get; set; }

        /// <summary>
        /// Feature 2 key
        /// </summary>
        public string Feature2Key { get; set; }

        /// <summary>
        /// Feature 3 key
        /// </summary>
        public string Feature3Key { get; set; }

        /// <summary>
        /// Feature 4 key
        /// </summary>
        public string Feature4Key { get; set; }

        /// <summary>
        /// Feature 1 description key
        /// </summary>
        public string Feature1DescriptionKey { get; set; }

        /// <summary>
        /// Feature 2 description key
        /// </summary>
        public string Feature2DescriptionKey { get; set; }

        /// <summary>
        /// Feature 3 description key
        /// </summary>
        public string Feature3DescriptionKey { get; set; }

        /// <summary>
        /// Feature 4 description key
        /// </summary>
        public string Feature4DescriptionKey { get; set; }

        /// <summary>
        /// Feature 1 icon key
        /// </summary>
        public string Feature1IconKey { get; set; }

        /// <summary>
        /// Feature 2 icon key
        /// </summary>
        public string Feature2IconKey { get; set; }

        /// <summary>
        /// Feature 3 icon key
        /// </summary>
        public string Feature3IconKey { get; set; }
        
        /// <summary>
        /// Feature 4 icon key
        /// </summary>
        public string Feature4IconKey { get; set; }

        /// <summary>
        /// Optional No Thanks Caption key
        /// </summary>
        public string OptionalNoThanksCaptionKey { get; set; } = null;
    }
}
