/*
 * Carries one pricing version timestamp and nothing else.
 */
using System;

namespace Brarito.Rental.Services.Pricing
{
    public class PricingVersionData
    {
        public DateTime Version { get; set; }
    }
}
