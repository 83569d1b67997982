using Newtonsoft.Json;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;
using System.Collections.Generic;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// Response envelope whose payload is a FraudServiceInfo; the shown constructor adds nothing to
    /// the base.
    /// </summary>
    public class FraudServiceInfoResponse : ApiServiceBaseResponse<FraudServiceInfo>
    {
        public FraudServiceInfoResponse()
        {
        }
    }

    /// <summary>
    /// Fraud-check options for ID scanning. The two format lists may be null after deserialization,
    /// so callers should handle null as well as empty.
    /// </summary>
    public class FraudServiceInfo
    {
        /// <summary>
        /// Checks if the current hardware supports an IR scan or not
        /// </summary>
        public bool HardwareSupportsIRScan { get; set; }
        /// <summary>
        /// Configures when IR security should be needed on Kiosk or not
        /// </summary>
        public bool IsIRSecurityEnabled { get; set; }
        /// <summary>
        /// Configures whether Fraud Security Image is enabled or not
        /// </summary>
        public bool IsFraudImageEnabled { get; set; }

        //formats that should not trigger Fraud Peel popup
        public IEnumerable<TitleType> FraudPaperExcludedFormats { get; set; }
        //formats that should trigger Fraud Peel popup
        public IEnumerable<TitleType> FraudPeelIncludeFormats { get; set; }
    }
}
