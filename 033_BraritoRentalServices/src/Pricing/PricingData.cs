using System;
using System.CodeDom;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProductPricing.Model;
using Brarito.Core;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Exceptions;
using Brarito.Rental.Services.Pricing.FileCacheData;

namespace Brarito.Rental.Services.Pricing
{
    /// <summary>
    /// Hands out the active pricing data instance and loads staged data.
    /// </summary>
    public interface IPricingData
    {
        /// <summary>
        /// When force is true, the instance is fetched again instead of reusing the current one.
        /// </summary>
        IPricingDataInstance GetActiveInstance(bool force = false);

        void LoadStaged();
    }

    /// <summary>
    /// A single version of the pricing data, identified by its time stamp.
    /// </summary>
    public interface IPricingDataInstance
    {
        DateTime VersionTimeStamp { get; set; }

        GetKioskPricing KioskPricing { get; }

        List<DefaultRentalPricing> DefaultRentalPricing { get; set; }

        List<RentalPricing> RentalPricing { get; set; }

        List<PurchasePricing> PurchasePricing { get; set; }
    }
}
