/*
 * Holds one priced period of a subscription plan, with its benefits, as read from JSON.
 * SubscriptionPlans maps each item onto one offer period. If reading BillingPeriod or PeriodUnit
 * fails, OnError sets that member to Error instead of failing the whole response.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class SubscriptionPlanItem
    {
        public decimal Price { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillingPeriod BillingPeriod { get; set; }

        public bool IsPromoPrice { get; set; }

        public int PeriodLength { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PeriodUnit PeriodUnit { get; set; }

        /// <summary>
        /// Copied unchanged onto the offer period; it is not recomputed from the list order.
        /// </summary>
        public int SequenceNum { get; set; }

        public List<Benefit> Benefits { get; set; }

        [Newtonsoft.Json.Serialization.OnError]
        internal void OnError(System.Runtime.Serialization.StreamingContext context, Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            errorContext.Handled = false;
            // Member names are matched case-insensitively, so "billingPeriod" matches the
            // BillingPeriod property. An error on any other member stays unhandled.
            if (errorContext.Member.ToString().Equals("billingPeriod", System.StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as SubscriptionPlanItem).BillingPeriod = BillingPeriod.Error;
                errorContext.Handled = true;
            }
            else if (errorContext.Member.ToString().Equals("periodUnit", System.StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as SubscriptionPlanItem).PeriodUnit = PeriodUnit.Error;
                errorContext.Handled = true;
            }
        }
    }
}
