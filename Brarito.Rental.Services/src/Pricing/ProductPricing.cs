/*
 * Works out the current prices for one product from three pricing lists and keeps the results on
 * the instance. The constructor fixes the product id, its format, the two tax rates and the store
 * State. Load then takes one timestamp and runs the default rental, rental and purchase updates in
 * that order, because the rental step copies reference prices from RentalPriceDefault and falls
 * back to it. For State "MD", each chosen price has tax added and is rounded to cents.
 * Newtonsoft.Json serializes only the product id and the price objects; the format, rates and
 * State are marked JsonIgnore.
 */
using ProductPricing.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Brarito.Rental.Services.Pricing
{
    public class ProductPricing
    {
        #region PublicProperties
        public long ProductId { get; set; }
        
        [JsonIgnore]
        public PriceLevelType Format { get; set; }
 
        [JsonIgnore]
        public decimal RentalTaxRate { get; set; }
 
        [JsonIgnore]
        public decimal PurchaseTaxRate { get; set; }

        [JsonIgnore]
        public string State { get; set; }

        public ProductRentalPrice RentalPriceDefault { get; set; }
        public ProductRentalPrice RentalPrice { get; set; }
        /// <summary>
        /// Starts empty and is cleared on each rental update that receives data, so it holds only
        /// the latest multi-night prices.
        /// </summary>
        public List<ProductRentalPrice> MultiNightRentalPrices { get; set; } = new List<ProductRentalPrice>(); 
        public ProductPurchasePrice PurchasePrice { get; set; }
        #endregion

        public ProductPricing(long productId, PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state)
        {
            ProductId = productId;
            Format = priceLevelType;
            RentalTaxRate = rentalTaxRate;
            PurchaseTaxRate = purchaseTaxRate;
            State = state;
        }

        public void Load(List<FormatPricing> defaultPricingData, List<RentalPricingByPrice> rentalPricingByPriceData, List<PurchasePricingByPrice> purchasePricingByPriceData)
        {
            // One local-time reading is shared by all three steps so that they agree on which
            // prices are active.
            var now = DateTime.Now;

            UpdateRentalPriceDefault(defaultPricingData,now);
            UpdateRentalPrice(rentalPricingByPriceData,now);
            UpdatePurchasePrice(purchasePricingByPriceData,now); 
        }

        #region PrivateMethods

        private void UpdateRentalPriceDefault(List<FormatPricing> defaultPricingData, DateTime dt)
        {
            // A null list leaves RentalPriceDefault as it was, which may be the value from an
            // earlier Load.
            if (defaultPricingData == null) return;

            // A price qualifies when it has started and either has no end or ends after dt. It
            // must also belong to this product's format, or to a Title level whose value equals
            // the product id. The newest start wins, then the lowest LocationRank, then the lowest
            // InitialNight. Convert.ToInt32 runs only for Title entries because && short-circuits.
            var fp =
                 (from f in defaultPricingData
                  from p in f.Prices
                  where p.StartDate <= dt &&
                        (!p.EndDate.HasValue || p.EndDate > dt) &&
                        (f.Name == Format || (f.Name == PriceLevelType.Title && Convert.ToInt32(p.PriceLevelTypeValue) == ProductId))
                  orderby p.StartDate descending, p.LocationRank, p.InitialNight
                  select p).FirstOrDefault();

            if (fp == null) return;

            RentalPriceDefault = AdjustRentalPrice(fp.ToProductRentalPrice());
        }

        private void UpdateRentalPrice(List<RentalPricingByPrice> rentalPricingByPriceData, DateTime dt)
        {
            // Without data, the rental price is the default one, and MultiNightRentalPrices keeps
            // its old contents because the method returns before clearing it.
            if (rentalPricingByPriceData == null)
            {
                RentalPrice = RentalPriceDefault;
                return;
            }

            // A price is listed once for each matching level, so the same price can appear here
            // more than once.
            var p1 = (from p in rentalPricingByPriceData
                     from l in p.PriceLevel
                     where p.StartDate <= dt &&
                       (!p.EndDate.HasValue || p.EndDate > dt) &&
                       (l.PriceLevelType == Format || (l.PriceLevelType == PriceLevelType.Title && Convert.ToInt32(l.PriceLevelTypeValue) == ProductId))
                     orderby p.StartDate descending, p.LocationRank, p.InitialNight
                     select p).ToList();

            // Only entries with InitialDays of 1 can become RentalPrice; the same ordering as p1
            // decides which one wins.
            var rpInitialNight = (from pInitial in p1
                                  where pInitial.InitialDays == 1
                                  orderby pInitial.StartDate descending, pInitial.LocationRank, pInitial.InitialNight
                                  select pInitial).FirstOrDefault();
            if (rpInitialNight == null)
            {
                RentalPrice = RentalPriceDefault;
            }
            else
            {
                var val = AdjustRentalPrice(rpInitialNight.ToProductRentalPrice());
                // A price test uses its own taxed prices as the reference. Otherwise the reference
                // comes from RentalPriceDefault, and with no default the values set by
                // AdjustRentalPrice stay.
                if (val.IsPriceTest)
                {
                    val.DefaultInitialNight = val.InitialNight;
                    val.DefaultExtraNight = val.ExtraNight;
                }
                else if (RentalPriceDefault != null)
                {
                    val.DefaultInitialNight = RentalPriceDefault.InitialNight;
                    val.DefaultExtraNight = RentalPriceDefault.ExtraNight;
                }
                RentalPrice = val;
            }

            // Entries with InitialDays above 1 become multi-night prices, kept in the same order.
            var rpExtraNights = (from pInitial in p1
                                  where pInitial.InitialDays > 1
                                  orderby pInitial.StartDate descending, pInitial.LocationRank, pInitial.InitialNight
                                  select pInitial).ToList();

            MultiNightRentalPrices.Clear();

            rpExtraNights.ForEach(mnp =>
            {
                var multiNightRentalPrice = AdjustRentalPrice(mnp.ToProductRentalPrice());
                // Reference prices follow RentalPrice when it is a price test and
                // RentalPriceDefault otherwise; RentalPrice may itself be the default it fell back
                // to.
                if (RentalPrice?.IsPriceTest == true)
                {
                    multiNightRentalPrice.DefaultInitialNight = RentalPrice.InitialNight;
                    multiNightRentalPrice.DefaultExtraNight = RentalPrice.ExtraNight;
                }
                else if (RentalPriceDefault != null)
                {
                    multiNightRentalPrice.DefaultInitialNight = RentalPriceDefault.InitialNight;
                    multiNightRentalPrice.DefaultExtraNight = RentalPriceDefault.ExtraNight;
                }
                MultiNightRentalPrices.Add(multiNightRentalPrice);
            });
        }

        private void UpdatePurchasePrice(List<PurchasePricingByPrice> purchasePricingByPriceData, DateTime dt)
        {
            if (purchasePricingByPriceData == null)
            {
                return;
            }
                
            // Matches on the product id in Titles rather than on format. Among active entries the
            // newest start wins, and ties go to the lowest PurchasePrice; null data or no match
            // leaves PurchasePrice unchanged.
            var ppp = (from p in purchasePricingByPriceData
                       from t in p.Titles
                       where t == ProductId && 
                      (p.StartDate <= dt && (!p.EndDate.HasValue || p.EndDate > dt))
                       orderby p.StartDate descending, p.PurchasePrice
                         select p).FirstOrDefault();

            if (ppp == null) return;
            
            PurchasePrice = AdjustPurchasePrice(ppp.ToProductPurchasePrice());
        }

        private decimal AdjustPrice(decimal price, decimal taxRate)
        {
            // Adds the percentage rate and rounds with banker's rounding: 3.00 at a rate of 6
            // gives 3.18.
            return Math.Round(price * ((taxRate / 100) + decimal.One), 2);
        }

        private ProductRentalPrice AdjustRentalPrice(ProductRentalPrice rp)
        {
            if (rp == null) return null;

            // The State check ignores case, so "md" also qualifies; a zero rental rate returns the
            // price as it came in.
            if (State.ToUpper() != "MD") return rp;

            if (RentalTaxRate == decimal.Zero)
            {
                return rp;
            }

            // The object is changed in place and returned, and the default prices are taxed too,
            // so reference and actual prices are on the same taxed basis.
            rp.InitialNight = AdjustPrice(rp.InitialNight, RentalTaxRate);
            rp.ExtraNight = AdjustPrice(rp.ExtraNight, RentalTaxRate);
            rp.ExpirePrice = AdjustPrice(rp.ExpirePrice, RentalTaxRate);
            rp.NonReturnPrice = AdjustPrice(rp.NonReturnPrice, RentalTaxRate);
            rp.DefaultInitialNight = AdjustPrice(rp.DefaultInitialNight, RentalTaxRate);
            rp.DefaultExtraNight = AdjustPrice(rp.DefaultExtraNight, RentalTaxRate);

            return rp;
        }

        private ProductPurchasePrice AdjustPurchasePrice(ProductPurchasePrice pp)
        {
            // Unlike the rental path, there is no zero-rate check here; a zero rate still rounds
            // the price to cents.
            if(State.ToUpper() != "MD") return pp;

            pp.PurchasePrice = AdjustPrice(pp.PurchasePrice, PurchaseTaxRate);

            return pp;
        }

        #endregion
    }

    /// <summary>
    /// Rental terms for one product, with tax already added for "MD" stores; DefaultInitialNight
    /// and DefaultExtraNight hold the reference prices that UpdateRentalPrice copies in.
    /// </summary>
    public class ProductRentalPrice
    {
        public decimal InitialNight { get; set; }

        public int InitialDays { get; set; }

        public decimal ExtraNight { get; set; }

        public int NonReturnDays { get; set; }

        public decimal NonReturnPrice { get; set; }

        public decimal ExpirePrice { get; set; }

        public decimal DefaultInitialNight { get; set; }

        public decimal DefaultExtraNight { get; set; }

        public short? Attributes { get; set; }

        public bool IsMultiNightPrice { get; set; }

        public bool IsDeal { get; set; }

        public bool IsPriceTest { get; set; }
    }

    /// <summary>
    /// A single purchase price, which AdjustPurchasePrice taxes for "MD" stores.
    /// </summary>
    public class ProductPurchasePrice
    {
        public decimal PurchasePrice { get; set; }
    }

}
