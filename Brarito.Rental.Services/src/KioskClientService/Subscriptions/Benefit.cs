/*
 * Holds one benefit of a subscription plan item as read by Newtonsoft.Json. Period and Type are
 * read from enum names, and OnError sets either one to its Error member when reading it fails, so
 * one bad value does not abort the whole response.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class Benefit
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int? Quantity { get; set; }

        public List<Trait> Traits { get; set; }
        
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BenefitPeriod Period { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BenefitType Type { get; set; }

        /// <summary>
        /// Newtonsoft calls this for errors raised while reading this object. Handled is reset to
        /// false first, so errors on any member other than Period or Type still propagate.
        /// </summary>
        [Newtonsoft.Json.Serialization.OnError]
        internal void OnError(
            System.Runtime.Serialization.StreamingContext context,
            Newtonsoft.Json.Serialization.ErrorContext errorContext)
        {
            errorContext.Handled = false;
            // Member names are compared case-insensitively, so a JSON key "period" also matches.
            if (errorContext.Member.ToString().Equals("Period", StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as Benefit).Period = Subscriptions.BenefitPeriod.Error;
                errorContext.Handled = true;
            }
            else if (errorContext.Member.ToString().Equals("Type", StringComparison.CurrentCultureIgnoreCase))
            {
                (errorContext.OriginalObject as Benefit).Type = Subscriptions.BenefitType.Error;
                errorContext.Handled = true;
            }
        }
    }
}
