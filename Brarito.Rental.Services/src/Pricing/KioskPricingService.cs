/*
 * Computes the rental and purchase prices a kiosk shows, using a pricing data instance loaded for
 * this kiosk's id. UpdatePricingInstance must succeed before any lookup gives a result, and the
 * constructor calls it; until then, or when the instance has no entry for this kiosk, every public
 * lookup returns null. Each lookup maps a title family and type to a price level and picks the
 * record active as of the time pricing was last loaded. It then converts that record to a DTO,
 * adds the store's tax when the store state is "MD", and fills in default night prices. The
 * extension methods at the end turn the result into an IPricingRecord, and store data is fetched
 * once and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Store = Brarito.Rental.Model.Profile.Store;
using ProductPricing.Model;

namespace Brarito.Rental.Services.Pricing
{
    public class KioskPricingService : IKioskPricingService
    {
        private IPricingData _pricingData;
        private IPricingDataInstance _pricingDataInstance;
        /// <summary>
        /// Selects this kiosk's entry in the instance's KioskPricing map.
        /// </summary>
        private long _kioskId;

        private KioskPricing _kioskPricing;
        /// <summary>
        /// Reference time for every active-record lookup. It moves only when UpdatePricingInstance
        /// finds this kiosk's pricing, so all lookups between updates use the same moment even as
        /// real time passes.
        /// </summary>
        private DateTime _pricingDateTime = DateTime.Now;

        /// <summary>
        /// Filled by the Store property on first use and not refreshed afterward.
        /// </summary>
        private Store _store;
        private IConfiguration _configuration;

        public KioskPricingService(IPricingData pricingData, long kioskId, IConfiguration configuration)
        {
            _pricingData = pricingData;
            _kioskId = kioskId;
            _configuration = configuration;
            // Loads pricing at once without forcing, so a new service can answer lookups if an
            // active instance already exists.
            UpdatePricingInstance(false);
        }

        /// <summary>
        /// Updates pricing data, used on startup and pricing version changes
        /// </summary>
        public void UpdatePricingInstance(bool force = false)
        {            
            // force is passed straight to the data source, which decides what it means.
            IPricingDataInstance instance = _pricingData.GetActiveInstance(force);
            if (instance == null)
            {
                LogHelper.Instance.Log("KioskPricingService.UpdatePricingInstance - no instance exists", LogEntryType.Error);
                // Returning here leaves the previous instance, kiosk pricing and reference time in
                // place, so a failed refresh keeps serving the last loaded prices.
                return;
            }

            // The new instance is kept even if it lacks this kiosk. The else branch then clears
            // _kioskPricing, which turns IsPricingEngineDataAvailable false.
            _pricingDataInstance = instance;

            if (_pricingDataInstance.KioskPricing.KioskPricing.ContainsKey(_kioskId))
            {
                _kioskPricing = _pricingDataInstance.KioskPricing.KioskPricing[_kioskId];
                _pricingDateTime = DateTime.Now;
                LogHelper.Instance.Log($"KioskPricingService.UpdatePricingInstance - found pricing data for this kiosk - using time {_pricingDateTime}");
            }
            else
            {
                LogHelper.Instance.Log("KioskPricingService.UpdatePricingInstance - pricing file doesn't contain data for this kiosk", LogEntryType.Error);
                // While this is null, every public lookup returns null until a later update finds
                // the kiosk.
                _kioskPricing = null;
            }
        }

        /// <summary>
        /// True only when both the kiosk's pricing entry and the instance are loaded. Each public
        /// lookup checks it first.
        /// </summary>
        public bool IsPricingEngineDataAvailable
        {
            get
            {
                if (_kioskPricing == null)
                {
                    return false;
                }
               
                if (_pricingDataInstance == null)
                {
                    return false;
                }

                return true;
            }
        }
      
        /// <summary>
        /// Returns the type-level default price for a family and type, passing 0 as the title id.
        /// Only Movies with Dvd, BluRay or FourK and Games with type Unknown match; any other pair
        /// leaves defDto null and returns null. Unlike GetPriceLevel, a Games title with a known
        /// type gets no record here.
        /// </summary>
        public IPricingRecord GetProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType)
        {
            IPricingRecord model = null;
            if (!IsPricingEngineDataAvailable)
            {
                return null;
            }

            if (titleFamily == TitleFamily.Unknown)
            {
                return null;
            }

            DefaultRentalPricingDTO defDto = null;
            if (titleFamily == TitleFamily.Movies)
            {
                if (titleType == TitleType.Dvd)
                {
                    defDto = GetActiveServiceDefaultRentalPricing(_pricingDataInstance.DefaultRentalPricing,
                                                                  _pricingDateTime,
                                                                  0,
                                                                  PriceLevelType.Dvd);
                }

                if (titleType == TitleType.BluRay)
                {
                    defDto = GetActiveServiceDefaultRentalPricing(_pricingDataInstance.DefaultRentalPricing,
                                                                  _pricingDateTime,
                                                                  0,
                                                                  PriceLevelType.Bluray);
                }

                if (titleType == TitleType.FourK)
                {
                    defDto = GetActiveServiceDefaultRentalPricing(_pricingDataInstance.DefaultRentalPricing,
                                                                  _pricingDateTime,
                                                                  0,
                                                                  PriceLevelType.FourKUHD);
                }
            }
            else if (titleFamily == TitleFamily.Games)
            {
                if (titleType == TitleType.Unknown)
                {
                    defDto = GetActiveServiceDefaultRentalPricing(_pricingDataInstance.DefaultRentalPricing,
                                                                  _pricingDateTime,
                                                                  0,
                                                                  PriceLevelType.Games);
                }
            }

            if (defDto != null)
            {
                // The default DTO's conversion sets InitialDays to 1 and uses the record's own
                // prices as its default prices.
                model = defDto.ToPricingRecord(titleFamily, titleType);
            }

            return model;
        }

        /// <summary>
        /// Combines the type-level rental record with the type-level default record, both looked up
        /// with title id 0. If either is missing the result is null, even when the other would be
        /// usable. Pairs that GetPriceLevel cannot map are looked up with PriceLevelType.None.
        /// </summary>
        public IPricingRecord GetActiveProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType)
        {        
            if (!IsPricingEngineDataAvailable)
            {
                return null;
            }

            PriceLevelType pltRecord = GetPriceLevel(titleFamily, titleType);
            DefaultRentalPricingDTO defDto =
                GetActiveServiceDefaultRentalPricing(_pricingDataInstance.DefaultRentalPricing, _pricingDateTime, 0, pltRecord);
            RentalPricingDTO dto =
                GetActiveServiceRentalPricing(_pricingDataInstance.RentalPricing, _pricingDateTime, 0, pltRecord);

            if (defDto == null) { return null; }
            if (dto == null) { return null; }


            // Handle the Price Test incase the store has a Price Test price there then use it
            //
            if (dto.HasAttribute(PricingAttributes.PriceTest))
            {
                // A price-test record keeps its own prices as its defaults, so its default and
                // active prices are equal.
                dto.DefaultInitialNight = dto.InitialNight;
                dto.DefaultExtraNight = dto.ExtraNight;
            }
            else
            {
                // Otherwise the defaults come from the default record. Both DTOs were already
                // taxed by the lookup helpers, so no tax is added here.
                dto.DefaultInitialNight = defDto.InitialNight;
                dto.DefaultExtraNight = defDto.ExtraNight;
            }

            return dto.ToPricingRecord(titleFamily, titleType);
        }
        
        /// <summary>
        /// Relies on GetProductPricingRecords placing one-day records first. It returns the first
        /// record with InitialDays 1, or null when there is none, including when only multi-night
        /// records exist.
        /// </summary>
        public IPricingRecord GetOneDayProductPricingRecord(long productId)
        {
            if (!IsPricingEngineDataAvailable)
            {
                return null;
            }

            List<IPricingRecord> pricingRecords = GetProductPricingRecords(productId);
            if (pricingRecords == null)
            {
                return null;
            }

            return pricingRecords.Where(x => x.InitialDays == 1).FirstOrDefault();
        }

        /// <summary>
        /// Returns the product's one-day records followed by its multi-night records. Returns null
        /// when data is unavailable, the id is 0, the product cannot be found, or it is not an
        /// ITitleProduct; otherwise it returns a list, which may be empty.
        /// </summary>
        public List<IPricingRecord> GetProductPricingRecords(long productId)
        {
            if (!IsPricingEngineDataAvailable)
            {
                return null;
            }

            if (productId == 0)
            {
                return null;
            }

            IDataService ds = ServiceLocator.Instance.GetService<IDataService>();
            IKioskProduct product;
            // The product lookup fills product through the out parameter, and a null product is
            // treated as not found.
            ds.GetProduct(productId, true, out product);
            if (product == null)
            {
                LogHelper.Instance.Log($"Error in KioskPricingService.GetProductPricingRecords  Unable to find product with id {productId}");
                return null;
            }

            ITitleProduct tp = product as ITitleProduct;
            if (tp == null)
            {
                LogHelper.Instance.Log($"Error in KioskPricingService.GetProductPricingRecords  KioskProduct is not a TitleProduct with id {productId}");
                return null;
            }

            // This is null when no default rental pricing is active for the product's level. The
            // type-level record fetched next still serves as a fallback.
            List<IPricingRecord> pricingRecords = GetProductPricingRecordsByProductId(productId, tp.TitleFamily, tp.TitleType);
            IPricingRecord pricingRecordByType = GetProductTypePricingRecord(tp.TitleFamily, tp.TitleType);

            List<IPricingRecord> result_initial = new List<IPricingRecord>();
            List<IPricingRecord> result_mnp = new List<IPricingRecord>();

            if (pricingRecords != null)
            {
                // Records are split by InitialDays: exactly 1 is one-day and above 1 is
                // multi-night. Records with InitialDays 0 or less fall into neither list and are
                // dropped.
                pricingRecords.Where(x => x.InitialDays == 1).ForEach(x => result_initial.Add(x));
                pricingRecords.Where(x => x.InitialDays > 1).ForEach(x => result_mnp.Add(x));
            }

            //  If we didn't pick up a normal, then use the pricing record by type and put it in the first day array
            if (result_initial.Count == 0 && pricingRecordByType != null) { result_initial.Add(pricingRecordByType); }
          
            // Example: if the product has only a 3-day record and a type record exists, the result
            // is [type record, 3-day record]; with neither, the result is an empty list.
            List<IPricingRecord> result = new List<IPricingRecord>();
            result.AddRange(result_initial);
            result.AddRange(result_mnp);
            
            return result;
        }

        /// <summary>
        /// Maps a family and type to a price level. Every Games type maps to Games; Movies types
        /// other than Dvd, BluRay and FourK, and any other family, fall to None.
        /// </summary>
        private PriceLevelType GetPriceLevel(TitleFamily titleFamily, TitleType titleType)
        {
            if (titleFamily == TitleFamily.Movies)
            {
                if (titleType == TitleType.Dvd)
                {
                    return PriceLevelType.Dvd;
                }

                if (titleType == TitleType.BluRay)
                {
                    return PriceLevelType.Bluray;
                }

                if(titleType == TitleType.FourK)
                {
                    return PriceLevelType.FourKUHD;
                }
            }
            else if (titleFamily == TitleFamily.Games)
            {
                return PriceLevelType.Games;
            }

            return PriceLevelType.None;
        }

        /// <summary>
        /// Builds the product-specific rental records from two sources. The first is the active
        /// regular record, or one made from the default record when none exists; the second is at
        /// most the first active multi-night record. Returns null when no default record is active,
        /// since both the fallback and the default prices depend on it.
        /// </summary>
        private List<IPricingRecord> GetProductPricingRecordsByProductId(long productId, 
                                                                         TitleFamily titleFamily,
                                                                         TitleType titleType)
        {
            if (_kioskPricing == null) { return null; }
            if (_pricingDataInstance == null) { return null; }

            PriceLevelType plt = GetPriceLevel(titleFamily, titleType);

            DefaultRentalPricingDTO drp = GetActiveServiceDefaultRentalPricing(_pricingDataInstance.DefaultRentalPricing,
                                                                                _pricingDateTime,
                                                                                productId,
                                                                                plt);

            RentalPricingDTO rp = GetActiveServiceRentalPricing(_pricingDataInstance.RentalPricing,
                                                                 _pricingDateTime,
                                                                 productId,
                                                                 plt);

            // Fetched before the check on the default record, so it is discarded when that check
            // returns null.
            List<RentalPricingDTO> mnpDTOS = GetActiveMNPServiceRentalPricing(_pricingDataInstance.RentalPricing,
                                                                                  _pricingDateTime,
                                                                                  productId,
                                                                                  plt);
          
            if (drp == null) { return null; }
      
            //
            //  If the Rental Pricing is null, we have to create the pricing from the default 
            //
            if (rp == null)
            {
                // The default DTO is already taxed, so the record built from it carries taxed
                // prices.
                rp = RentalPricingDTO.CreateFromDefaultRentalPricing(drp);
            }
            else
            {
                //
                //  Handle the Price Test incase the store has a Price Test price there then use it
                //
                if (rp.HasAttribute(PricingAttributes.PriceTest))
                {
                    rp.DefaultInitialNight = rp.InitialNight;
                    rp.DefaultExtraNight = rp.ExtraNight;
                }
                else
                {
                    rp.DefaultInitialNight = drp.InitialNight;
                    rp.DefaultExtraNight = drp.ExtraNight;
                }
            }


            if (mnpDTOS != null && mnpDTOS.Count > 0)
            {
                mnpDTOS.ForEach(x =>
                               {
                                   // Multi-night records take their defaults from the regular
                                   // record when that record is a price test, and from the default
                                   // record otherwise, matching the rule used for the regular
                                   // record above.
                                   if (rp.HasAttribute(PricingAttributes.PriceTest))
                                   {
                                       x.DefaultInitialNight = rp.InitialNight;
                                       x.DefaultExtraNight = rp.ExtraNight;
                                   }
                                   else
                                   {
                                       x.DefaultInitialNight = drp.InitialNight;
                                       x.DefaultExtraNight = drp.ExtraNight;
                                   }
                               }); //  Reset the default night prices to the active/regular
            }
            List<IPricingRecord> result = new List<IPricingRecord>();
            // Product-level records are built with Unknown family and type, whatever the title's
            // actual family and type are.
            result.Add(rp.ToPricingRecord(TitleFamily.Unknown, TitleType.Unknown));
            
            if (mnpDTOS != null && mnpDTOS.Count > 0) 
            {
                // Only the first multi-night record goes into the result, even when several are
                // active.
                result.Add(mnpDTOS[0].ToPricingRecord(TitleFamily.Unknown, TitleType.Unknown));
            }

            // Sorts ascending by InitialDays, treating a null record as 1. Example: records with 3
            // and 1 initial days become [1, 3].
            result?.Sort((x, y) => (x?.InitialDays ?? 1).CompareTo(y?.InitialDays ?? 1));
            return result;
        }

        /// <summary>
        /// Returns the taxed purchase price for a title. It returns null when data is unavailable,
        /// no purchase record is active, or the price is 0 or less; DigitalDogs titles use the
        /// digital purchase tax rate.
        /// </summary>
        public IPricingRecord GetPurchasePricing(ITitleProduct titleProduct)
        {
            if (!IsPricingEngineDataAvailable) { return null; }

            bool isDD = titleProduct.TitleType == TitleType.DigitalDogs;
            PurchasePricingDTO dto =
                GetActiveServicePurchasePricing(_pricingDataInstance.PurchasePricing, _pricingDateTime, titleProduct.ProductId, isDD);

            if (dto == null) { return null; }
            if (dto.PurchasePrice <= 0) { return null; }

            return dto.ToPricingRecord(titleProduct.TitleFamily, titleProduct.TitleType);
        }

        /// <summary>
        /// Selects the default rental record active at dt for the title id and level, converts it
        /// to a DTO and applies rental tax. Returns null when none is active.
        /// </summary>
        private DefaultRentalPricingDTO GetActiveServiceDefaultRentalPricing(List<DefaultRentalPricing> drpList,
                                                                               DateTime dt,
                                                                               long titleId,
                                                                               PriceLevelType plt)
        {
            DefaultRentalPricing drp = drpList.GetActiveDefaultRentalPricing(dt, titleId, plt);
            if (drp == null) { return null; }

            DefaultRentalPricingDTO dto = DefaultRentalPricingDTO.FromDefaultRentalPricing(drp);
            return AdjustServiceDefaultRentalPrice(dto);
        }

        /// <summary>
        /// Works like the default-pricing helper, but for regular rental records.
        /// </summary>
        private RentalPricingDTO GetActiveServiceRentalPricing(List<RentalPricing> rpList, 
                                                                DateTime dt,
                                                                long titleId,
                                                                PriceLevelType plt)
        {
            RentalPricing rp = rpList.GetActiveRentalPricing(dt, titleId, plt);
            if (rp == null) { return null; }

            RentalPricingDTO dto = RentalPricingDTO.FromRentalPricing(rp);

            return AdjustServiceRentalPrice(dto);
        }

        private List<RentalPricingDTO> GetActiveMNPServiceRentalPricing(List<RentalPricing> rpList,
                                                                          DateTime dt,
                                                                          long titleId,
                                                                          PriceLevelType plt)
        {
            // Each active multi-night record is converted and taxed into a new list.
            List<RentalPricing> pLst = rpList.GetActiveMNPRentalPricing(dt, titleId, plt);

            List<RentalPricingDTO> result = new List<RentalPricingDTO>();
            pLst.ForEach(x => result.Add(AdjustServiceRentalPrice(RentalPricingDTO.FromRentalPricing(x))));

            return result;
        }

        private PurchasePricingDTO GetActiveServicePurchasePricing(List<PurchasePricing> ppList, 
                                                                    DateTime dt,
                                                                    long titleId,
                                                                    bool isDigitalPurchase)
        {
            // The configured lowest-price sort order is passed to the selection. The digital flag
            // only changes the tax rate applied afterward.
            PurchasePricing pp = ppList.GetActivePurchasePricing(dt, titleId, _configuration.UseLowestPriceSortOrder);
            if (pp == null) { return null; }

            PurchasePricingDTO dto = PurchasePricingDTO.FromPurchasePricing(pp);

            return AdjustServicePurchasePrice(dto, isDigitalPurchase);
        }

        //  Calculate Tax on a Price
        //
        private decimal AdjustPrice(decimal price, decimal taxRate)
        {
            // taxRate is a percentage: the price is multiplied by (1 + rate/100) and rounded to 2
            // decimals. Example: 3.99 at 6 gives 3.99 × 1.06 = 4.2294, which rounds to 4.23.
            // Math.Round uses banker's rounding by default, so a midpoint such as 1.125 becomes
            // 1.12.
            return Math.Round(price * ((taxRate / 100) + 1), 2);
        }
        
        /// <summary>
        /// Adds rental tax to all four rental prices in place and returns the same DTO. Within this
        /// class each DTO is adjusted once, when a helper creates it, so copying these prices later
        /// does not tax them again.
        /// </summary>
        private RentalPricingDTO AdjustServiceRentalPrice(RentalPricingDTO rp)
        {
            // if store is in Maryland the price is taxable
            if (Store.State.ToUpper() == "MD")
            {
                // A zero rate skips the adjustment. The state check ignores case because of
                // ToUpper.
                if (Store.RentalTaxRate != 0)
                {
                    rp.InitialNight = AdjustPrice(rp.InitialNight, Store.RentalTaxRate);
                    rp.ExtraNight = AdjustPrice(rp.ExtraNight, Store.RentalTaxRate);
                    rp.ExpirePrice = AdjustPrice(rp.ExpirePrice, Store.RentalTaxRate);
                    rp.NonReturnPrice = AdjustPrice(rp.NonReturnPrice, Store.RentalTaxRate);
                }
            }
           
            return rp;
        }

        private PurchasePricingDTO AdjustServicePurchasePrice(PurchasePricingDTO pp, bool isDigitalPurchase)
        {
            // if store is in Maryland the price is taxable
            if (Store.State.ToUpper() == "MD")
            {
                // DigitalDogs titles use the digital purchase rate; all others use the regular
                // purchase rate.
                var tax = isDigitalPurchase ? Store.DigitalPurchaseTaxRate : Store.PurchaseTaxRate;                
                if (tax != 0)
                {
                    pp.PurchasePrice = AdjustPrice(pp.PurchasePrice, tax);
                }
            }

            return pp;
        }

        /// <summary>
        /// Applies the same in-place rental tax adjustment to default rental DTOs.
        /// </summary>
        private DefaultRentalPricingDTO AdjustServiceDefaultRentalPrice(DefaultRentalPricingDTO drp)
        {
            // if store is in Maryland the price is taxable
            if (Store.State.ToUpper() == "MD")
            {
                if (Store.RentalTaxRate != 0)
                {
                    drp.InitialNight = AdjustPrice(drp.InitialNight, Store.RentalTaxRate);
                    drp.ExtraNight = AdjustPrice(drp.ExtraNight, Store.RentalTaxRate);
                    drp.ExpirePrice = AdjustPrice(drp.ExpirePrice, Store.RentalTaxRate);
                    drp.NonReturnPrice = AdjustPrice(drp.NonReturnPrice, Store.RentalTaxRate);
                }
            }

            return drp;
        }


        #region KioskPricingService properties

        /// <summary>
        /// Fetched from the data service on first access and cached in _store. Every tax adjustment
        /// reads it, so the store is loaded during the first lookup that finds an active record.
        /// </summary>
        private Store Store
        {
            get
            {
                if (_store == null)
                {
                    IDataService ps = ServiceLocator.Instance.GetService<IDataService>();
                    _store = ps.GetStore();
                }

                return _store;
            }
        }
       
        #endregion
    }

    /// <summary>
    /// Converts each pricing DTO into the PricingRecord the service returns.
    /// </summary>
    internal static class KioskPricingExtensions
    {
        /// <summary>
        /// A default record always describes a one-day rental: InitialDays is 1 and the default
        /// prices equal the record's own prices.
        /// </summary>
        public static IPricingRecord ToPricingRecord(this DefaultRentalPricingDTO dto,
                                                      TitleFamily titleFamily,
                                                      TitleType titleType)
        {
            return new PricingRecord
            {
                InitialDays = 1,
                InitialNight = dto.InitialNight,
                ExtraNight = dto.ExtraNight,
                DefaultInitialNightPrice = dto.InitialNight,
                DefaultExtraNightPrice = dto.ExtraNight,
                NonReturnDays = dto.NonReturnDays,
                ExpirationPrice = dto.ExpirePrice,
                NonReturn = dto.NonReturnPrice,
                PromoValue = dto.InitialNight,
                Purchase = 0.00m,
                TitleFamily = titleFamily,
                TitleType = titleType,
                ProductPricingId = dto.ProductPriceId
            };
        }

        /// <summary>
        /// Copies InitialDays and the default prices set by the service. PromoValue is the initial
        /// night price and Purchase is zero.
        /// </summary>
        public static IPricingRecord ToPricingRecord(this RentalPricingDTO dto,
                                                      TitleFamily titleFamily,
                                                      TitleType titleType)
        {
            return new PricingRecord
            {
                InitialDays = dto.InitialDays,
                InitialNight = dto.InitialNight,
                ExtraNight = dto.ExtraNight,
                DefaultInitialNightPrice = dto.DefaultInitialNight,
                DefaultExtraNightPrice = dto.DefaultExtraNight,
                NonReturnDays = dto.NonReturnDays,
                ExpirationPrice = dto.ExpirePrice,
                NonReturn = dto.NonReturnPrice,
                PromoValue = dto.InitialNight,
                Purchase = 0.00m,
                TitleFamily = titleFamily,
                TitleType = titleType,
                ProductPricingId = dto.ProductPriceId
            };
        }

        /// <summary>
        /// Only the purchase price, family, type and id are set; all rental fields keep their
        /// defaults.
        /// </summary>
        public static IPricingRecord ToPricingRecord(this PurchasePricingDTO dto,
                                                      TitleFamily titleFamily,
                                                      TitleType titleType)
        {
            return new PricingRecord
            {
                Purchase = dto.PurchasePrice,
                TitleFamily = titleFamily,
                TitleType = titleType,
                ProductPricingId = dto.ProductPriceId
            };
        }
    }
}
