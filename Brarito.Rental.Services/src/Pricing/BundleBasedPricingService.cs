/*
 * Serves rental prices from one of two hard-coded pricing sets, choosing the set by the store's
 * State and adding rental tax to prices when that State is "MD". Reload builds the active set and
 * keeps it in _currentPricingSet. Until Reload has run, CurrentPriceSet is null and every lookup
 * returns null. GetProductPricingRecord turns a product id into a title through IDataService and
 * passes the title's family and type to GetProductTypePricingRecord. That method clones the
 * matching record and taxes its prices through GetAdjustedPrice. The store is read from
 * IDataService once and cached for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services.Pricing
{
    public class BundleBasedPricingService : IBundleBasedPricingService
    {
        public BundleBasedPricingService()
        {
        }

        /// <summary>
        /// Returns true only when a set was already loaded and IsEqual reports that it differs from
        /// the new one; the first call always returns false because there is nothing to compare
        /// with.
        /// </summary>
        public bool Reload()
        {
            LogHelper.Instance.Log(">  Pricing Service Load..."); 

            // The result is one of the two fields below, not a copy, and its NonReturn values are
            // rewritten in place on each call.
            var defaultPricingSet = GetBundleDefaultPricingSet();

            var haveChanges = false;

            if (_currentPricingSet != null)
            {
                LogHelper.Instance.Log(">  Checking for price changes..."); 

                haveChanges = !defaultPricingSet.IsEqual(_currentPricingSet);
            }

            // Replaced even when nothing changed, so CurrentPriceSet reflects the latest NonReturn
            // recalculation.
            _currentPricingSet = defaultPricingSet;

            return haveChanges;
        }

        /// <summary>
        /// Null until Reload has been called at least once.
        /// </summary>
        public IPricingSet CurrentPriceSet
        {
            get
            {
                return _currentPricingSet;
            }
        }

        public IPricingRecord GetProductPricingRecord(long productId)
        {
            IPricingRecord record = null;
            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            // An id of zero counts as no product and yields null without a lookup.
            if (productId != 0)
            {
                IKioskProduct product;

                dataService.GetProduct(productId, true, out product);

                if (product != null)
                {
                    var title = product as ITitleProduct;

                    // Products that are not titles get no pricing record, so the method returns
                    // null for them.
                    if (title != null)
                    {
                        // Passing true returns the record with rental tax added when the store's
                        // State is "MD".
                        record = GetProductTypePricingRecord(title.TitleFamily, title.TitleType, true);
                    }
                }
                else
                {
                    LogHelper.Instance.Log("Error in BundleBasedPricingService.GetProductPricingRecord.  Unable to find product with id {0}", productId);    
                }
            }

            return record;
        }

        public IPricingRecord GetProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType, bool useAdjustedPrices)
        {
            IPricingRecord value = null;

            // Takes the first record in list order whose family matches and whose type equals the
            // requested type or is Unknown, which acts as a wildcard. If CurrentPriceSet is null,
            // the ?. makes item null and the method returns null.
            var item = 
                CurrentPriceSet?.
                    PriceRecords.
                    FirstOrDefault(x => x.TitleFamily == titleFamily && 
                                       (x.TitleType == titleType || x.TitleType == TitleType.Unknown));
            
            if (item != null)
            {
                // Cloned so that the tax adjustment below does not change the shared record held
                // in the current set.
                value = item.Clone();

                if (useAdjustedPrices)
                {
                    // All three prices use the Rent action, so each takes the store's rental tax
                    // rate; titleType only matters for Buy.
                    value.InitialNight = GetAdjustedPrice(value.InitialNight, RentalShoppingCartItemAction.Rent, titleType);
                    value.ExtraNight = GetAdjustedPrice(value.ExtraNight, RentalShoppingCartItemAction.Rent, titleType);
                    value.ExpirationPrice = GetAdjustedPrice(value.ExpirationPrice, RentalShoppingCartItemAction.Rent, titleType);
                }
            }

            return value;
        }

        public decimal GetAdjustedPrice(decimal price, RentalShoppingCartItemAction action, TitleType titleType)
        {
            var priceToReturn = price;
            
            // Tax is added only when the store's State is exactly "MD"; any other State, or no
            // store at all, returns the price unchanged.
            if (Store?.State == "MD")
            {
                var taxRate = default(decimal);

                // Actions other than Rent and Buy leave taxRate at zero, which skips the
                // adjustment.
                if (action == RentalShoppingCartItemAction.Rent)
                {
                    taxRate = Store.RentalTaxRate;
                }
                else if (action == RentalShoppingCartItemAction.Buy)
                {
                    taxRate = titleType == TitleType.Digital ? Store.DigitalPurchaseTaxRate : Store.PurchaseTaxRate;
                }
                
                if (taxRate != decimal.Zero)
                {
                    // Adds the percentage rate and rounds to cents with Math.Round's default
                    // banker's rounding: 2.25 at a rate of 6 gives 2.385, which rounds to 2.38.
                    priceToReturn = Math.Round(price * ((taxRate / 100) + decimal.One), 2);
                }
            }

            return priceToReturn;
        }

        #region PrivateImplementation
        
        private IPricingSet GetBundleDefaultPricingSet()
        {
            // Stores whose State is "SC" get the second set; every other store, including a
            // missing one, gets the first.
            var pricingSet = Store?.State == "SC" ? _bundleDefaultSCPricingSet : _bundleDefaultPricingSet;
            
            // NonReturn is recomputed as InitialNight times NonReturnDays, which overwrites the
            // literal values below. For "MD" the night price is taxed and rounded first: 2.25 at a
            // rate of 6 becomes 2.38, and 2.38 times 16 gives 38.08.
            pricingSet.PriceRecords.ForEach(
                pricingRecord => pricingRecord.NonReturn = Store?.State == "MD" ?
                Math.Round(pricingRecord.InitialNight * ((Store.RentalTaxRate / 100) + decimal.One), 2) * pricingRecord.NonReturnDays
                : pricingRecord.InitialNight * pricingRecord.NonReturnDays);

            return pricingSet;
        }

        private Store Store
        {
            get
            {
                // A null result is not cached, so a missing store is fetched again on the next
                // access; with no data service registered, the ?. leaves _store null.
                if (_store == null)
                {
                    var dataService = ServiceLocator.Instance.GetService<IDataService>();

                    _store = dataService?.GetStore();
                }

                return _store;
            }
        }
        
        #endregion
        
        #region PrivateData

        private Store _store;

        private IPricingSet _currentPricingSet;

        /// <summary>
        /// Default set of four records. Each literal NonReturn equals InitialNight times
        /// NonReturnDays (2.25 × 16 = 36), which matches what GetBundleDefaultPricingSet recomputes
        /// outside "MD".
        /// </summary>
        private IPricingSet _bundleDefaultPricingSet = new PricingSet
        {
            PriceSetId = "1",
            PriceRecords = new List<IPricingRecord>
            {
                new PricingRecord
                {
                    // The Movie records name their exact TitleType, while the Game record uses
                    // TitleType.Unknown so that it answers every game lookup.
                    TitleFamily = TitleFamily.Movie,
                    TitleType = TitleType.DVD,
                    InitialNight = 2.25M,
                    ExtraNight = 2.25M,
                    ExpirationPrice = 2.25M,
                    NonReturn = 36M,
                    NonReturnDays = 16,
                    PromoValue = 2.25M,
                    PriceSetId = 1
                },
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Movie,
                    TitleType = TitleType.BluRay,
                    InitialNight = 2.25M,
                    ExtraNight = 2.25M,
                    ExpirationPrice = 2.25M,
                    NonReturn = 36M,
                    NonReturnDays = 16,
                    PromoValue = 2.25M,
                    PriceSetId = 1
                },
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Game,
                    TitleType = TitleType.Unknown,
                    InitialNight = 3.0M,
                    ExtraNight = 3.0M,
                    ExpirationPrice = 3.0M,
                    NonReturn = 66M,
                    NonReturnDays = 22,
                    PromoValue = 3.0M,
                    PriceSetId = 1
                },
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Movie,
                    TitleType = TitleType.FourKuhd,
                    InitialNight = 2.50M,
                    ExtraNight = 2.50M,
                    ExpirationPrice = 2.50M,
                    NonReturn = 40M,
                    NonReturnDays = 16,
                    PromoValue = 2.50M,
                    PriceSetId = 1
                }
            }
        };

        /// <summary>
        /// Used only for "SC" stores. It has the same four family and type pairs at higher prices,
        /// and its NonReturn literals also equal InitialNight times NonReturnDays (3.2 × 22 =
        /// 70.40).
        /// </summary>
        private IPricingSet _bundleDefaultSCPricingSet = new PricingSet
        {
            PriceSetId = "410",
            PriceRecords = new List<IPricingRecord>
            {
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Movie,
                    TitleType = TitleType.DVD,
                    InitialNight = 2.36M,
                    ExtraNight = 2.36M,
                    ExpirationPrice = 2.36M,
                    NonReturn = 37.76M,
                    NonReturnDays = 16,
                    PromoValue = 2.36M,
                    PriceSetId = 410
                },
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Movie,
                    TitleType = TitleType.BluRay,
                    InitialNight = 2.36M,
                    ExtraNight = 2.36M,
                    ExpirationPrice = 2.36M,
                    NonReturn = 37.76M,
                    NonReturnDays = 16,
                    PromoValue = 2.36M,
                    PriceSetId = 410
                },
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Game,
                    TitleType = TitleType.Unknown,
                    InitialNight = 3.2M,
                    ExtraNight = 3.2M,
                    ExpirationPrice = 3.2M,
                    NonReturn = 70.40M,
                    NonReturnDays = 22,
                    PromoValue = 3.2M,
                    PriceSetId = 410
                },
                new PricingRecord
                {
                    TitleFamily = TitleFamily.Movie,
                    TitleType = TitleType.FourKuhd,
                    InitialNight = 2.70M,
                    ExtraNight = 2.70M,
                    ExpirationPrice = 2.70M,
                    NonReturn = 43.2M,
                    NonReturnDays = 16,
                    PromoValue = 2.70M,
                    PriceSetId = 410
                }
            }
        };
        #endregion
    }
}
