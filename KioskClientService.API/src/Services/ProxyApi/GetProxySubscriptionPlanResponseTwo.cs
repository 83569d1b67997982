/*
 * Models the proxy's subscription plan response, in which plans hold priced plan items and each
 * item holds benefits with traits. The response starts as a successful 200 with an empty plan
 * list, and its Scrub override reduces it to the plan ids. Enum fields on items and benefits are
 * read from strings. Their OnError callbacks turn an unreadable enum value into that enum's Error
 * member, so the whole deserialization does not fail.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace KioskClientService.API.Services.ProxyApi
{
    public class GetProxySubscriptionPlanResponse : BaseResponse, IMessageScrub
    {
        public GetProxySubscriptionPlanResponse() : base(200)
        {
                Success = true;
        }

        public List<SubscriptionPlan> SubscriptionPlans { get; } = new List<SubscriptionPlan>();

        /// <summary>
        /// Emits only plan ids, through the ToJson extension, and leaves out descriptions, dates
        /// and prices.
        /// </summary>
        public override object Scrub()
        {
            return SubscriptionPlans.Select(s => s.Id).ToJson();
        }
    }

    public class SubscriptionPlan
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string SubscriptionId { get; set; }
        /// <summary>
        /// Non-nullable, so a date missing from the JSON stays DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset EffectiveStartDate { get; set; }
        public DateTimeOffset EffectiveEndDate { get; set; }
        public bool IsPromotional { get; set; }
        public ICollection<SubscriptionPlanItem> PlanItems { get; set; }
    }

    public class SubscriptionPlanItem
    {
        public decimal Price { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillingPeriod BillingPeriod { get; set; }
        public bool IsPromoPrice { get; set; }
        public int PeriodLength { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PeriodUnit PeriodUnit { get; set; }
        public int SequenceNum { get; set; }
        public List<Benefit> Benefits { get; set; }

        [OnError]
        internal void OnError(StreamingContext context, Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            errorContext.Handled = false;
            // Member holds the JSON property name, compared without regard to case. Example: a
            // billingPeriod string not defined in BillingPeriod makes StringEnumConverter fail, so
            // the item gets BillingPeriod.Error and reading goes on.
            if (errorContext.Member.ToString().Equals("billingPeriod", System.StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as SubscriptionPlanItem).BillingPeriod = BillingPeriod.Error;
                errorContext.Handled = true;
            }
            // PeriodUnit gets the same recovery; an error on any other member, such as a
            // non-numeric Price, is left unhandled here.
            if (errorContext.Member.ToString().Equals("periodUnit", System.StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as SubscriptionPlanItem).PeriodUnit = PeriodUnit.Error;
                errorContext.Handled = true;
            }
        }
    }

    public class Benefit
    {
        public string Id { get; set; }
        public string Description { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BenefitPeriod Period { get; set; }
        public int? Quantity { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BenefitType Type { get; set; }
        public List<Trait> Traits { get; set; }

        [OnError]
        internal void OnError(StreamingContext context, Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            // Reset first so that only the Period and Type errors below are marked handled.
            errorContext.Handled = false;
            // Any casing of "period" matches; an undefined period string becomes
            // BenefitPeriod.Error.
            if (errorContext.Member.ToString().Equals("Period", System.StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as Benefit).Period = BenefitPeriod.Error;
                errorContext.Handled = true;
            }
            // Type gets the same recovery; errors on Id, Quantity and the other members stay
            // unhandled here.
            if (errorContext.Member.ToString().Equals("Type", System.StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as Benefit).Type = BenefitType.Error;
                errorContext.Handled = true;
            }
        }
    }

    public class Trait
    {
        public string Name { get; set; }
        /// <summary>
        /// Typed as object, so Newtonsoft gives JSON primitives as CLR values and nested objects or
        /// arrays as JToken instances.
        /// </summary>
        public object Value { get; set; }
        public string Type { get; set; }
    }
}
