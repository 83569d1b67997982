/*
 * Declares the personalization client on BaseKioskClientService with its API path constant. It
 * also declares PlanSubscriptionInfo, a flat summary of a subscription: status, plan id, two
 * benefit availability flags and the optional enrollment end date.
 */
using System;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Personalization;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model.KioskClientService.Personalization;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Personalization
{
    public class KioskClientServicePersonalization : BaseKioskClientService, IKioskClientServicePersonalization
    {
        #region Fields

        /// <summary>
        /// API controller path.
        /// </summary>
        private const string _apiPath = "api/personalization";

        #endregion
     }

    public class PlanSubscriptionInfo : IPlanSubscriptionInfo
    {
        public SubscriptionStatus SubscriptionStatus { get; set; }

        public int PlanId { get; set; }

        /// <summary>
        /// Both availability flags are plain stored values; this class does not derive them from a
        /// benefit list.
        /// </summary>
        public bool IsOneNightFreeRentalAvailable { get; set; }

        public bool IsEarnPointsFor1ExtraNightAvailable { get; set; }

        public DateTime? EnrollmentEndDate { get; set; }
    }
}
