/*
 * Groups on/off feature switches for an application; every switch starts false.
 */
using AlbeLix.Models.Enums;

namespace AlbeLix.Models
{
    public class Features
    {
        public bool LiteRegistration { get; set; }
        public bool TipScreen { get; set; }
        public bool Advertisements { get; set; }
        public bool Expires { get; set; }

        public bool UseOptionalRegistration { get; set; }
        public bool LanvenexRegistration { get; set; }

        public bool UseLicense { get; set; }

        public bool LoginEnabled { get; set; }

        public bool CanAccessOffline { get; set; }

        /// <summary>
        /// Every member is a bool, so a memberwise clone is already a fully independent copy.
        /// </summary>
        public Features DeepCopy() => (Features) MemberwiseClone();
    }
}
