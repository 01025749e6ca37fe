/*
 * Result of a license query: a status and customer message, plus the remaining runtime taken from
 * the first validity entry.
 */
using PrinoTia.Model.Registration.Remote.Enums;
using System;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class LicenseResponse
    {
        public LicenseStatus LicenseStatus { get; }

        public string CustomerMessage { get; }

        public string Message { get; }

        public TimeSpan RemainingRunTime { get; }

        public LicenseResponse(LicenseStatus status, string customerMessage, ValidityResponseDTO validity)
        {
            LicenseStatus = status;
            CustomerMessage = customerMessage;
            // Only Data[0] is used, so a RemainingRuntimeMSec of 86400000 gives one day. A null
            // response, or null or empty Data, yields TimeSpan.MinValue instead.
            RemainingRunTime = HasValidityData(validity) ? TimeSpan.FromMilliseconds(validity.Data[0].RemainingRuntimeMSec) : TimeSpan.MinValue;
        }

        /// <summary>
        /// Message is set only through this overload; the other constructor leaves it null.
        /// </summary>
        public LicenseResponse(LicenseStatus status, string customerMessage, ValidityResponseDTO validity, string message) : this(status, customerMessage, validity)
        {
            Message = message;
        }

        private bool HasValidityData(ValidityResponseDTO validity)
        {
            if (validity == null) return false;
            return validity.Data != null && validity.Data.Length > 0;
        }
    }
}
