/*
 * Holds a customer's Brarito+ subscription and derives from its plan info whether it is active and
 * which daily return time applies.
 */
using Brarito.Rental.Model.Personalization;
using System;

namespace Brarito.Rental.Services.Personalization
{
    public class BraritoPlusSession : IBraritoPlusSession
    {
        /// <summary>
        /// Time of day 23:59:59, computed as one day minus one second.
        /// </summary>
        private static readonly TimeSpan OneSecondBeforeMidnight = TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1);

        public long SubscriptionId { get; set; }
        public IBraritoPlusPlanInfo BraritoPlusPlanInfo { get; set; }

        public bool HasActiveSubscription
        {
            get => BraritoPlusPlanInfo != null && !BraritoPlusPlanInfo.HasSubscriptionEnded;
        }

        public TimeSpan RentalReturnTime
        {
            // Active subscribers get 23:59:59. Everyone else gets 21:00, including sessions with
            // no plan info.
            get => HasActiveSubscription ? OneSecondBeforeMidnight : TimeSpan.FromHours(21);
        }
    }
}
