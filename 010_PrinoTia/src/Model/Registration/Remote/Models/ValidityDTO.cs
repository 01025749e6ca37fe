/*
 * One validity entry: remaining runtime in milliseconds, which LicenseResponse turns into a
 * TimeSpan, and an expiry date that stays null when absent.
 */
using System;
using System.Text.Json.Serialization;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class ValidityDTO
    {
        /// <summary>
        /// Gets or sets a value RemainingRuntimeMSec
        /// </summary>
        [JsonPropertyName("remainingRuntimeMSec")]
        public double RemainingRuntimeMSec { get; set; }

        /// <summary>
        /// Gets or sets a value ExpireDate
        /// </summary>
        [JsonPropertyName("expireDate")]
        public DateTime? ExpireDate { get; set; }
    }
}
