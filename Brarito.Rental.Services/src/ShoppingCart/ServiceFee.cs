/*
 * Holds a fee's default and actual amounts and a percentage tax rate. TaxAmount is worked out on
 * every read from the current store's state, looked up through the service locator.
 */
using System;
using Brarito.Rental.Model;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Core;
using Brarito.Rental.Model.DataService;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class ServiceFee : IServiceFee
    {
        public decimal DefaultAmount { get; set; }

        public decimal ActualAmount { get; set; }

        public decimal TaxRate { get; set; }

        public decimal TaxAmount
        {
            get
            {
                Model.Profile.Store storeProfile = ServiceLocator.Instance.GetService<IDataService>()?.GetStore();
                // Stores in SC or MD get zero tax; a missing data service, store or state falls to
                // the default branch.
                switch (storeProfile?.State)
                {
                    case "SC":
                    case "MD":
                        return 0.0M;
                    default:
                        // TaxRate is a percent: ActualAmount 2.00 at 7.5 gives 0.15. The result is
                        // rounded to 16 places, and a negative value is clamped to zero.
                        return Math.Max(Math.Round(ActualAmount * TaxRate / 100, 16, MidpointRounding.AwayFromZero), 0.0M);
                }
            }
        }
    }
}
