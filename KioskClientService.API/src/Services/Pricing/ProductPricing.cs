/*
 * Selects, for one product, the rental and purchase prices active at the moment of loading from
 * three pricing feeds, and folds tax into them when the state is MD. Load stamps a single time and
 * runs the default-rental, rental and purchase updates in that order. The rental update falls back
 * to the default price and copies its nightly amounts as the comparison base, so the default must
 * be settled first. ProductRentalPrice derives deal, price-test and multi-night status from its
 * amounts, InitialDays and attribute flags. ProductPurchasePrice holds one amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using KioskClientService.API.Services.ProxyApi;

namespace KioskClientService.API.Services.Pricing
{
    public class ProductPricing
    {
        public long ProductId { get; set; }

        /// <summary>
        /// Filters feed entries: an entry matches when its level equals Format, or when it is a
        /// Title-level entry naming this ProductId.
        /// </summary>
        [JsonIgnore] public PriceLevelType Format { get; set; }

        [JsonIgnore] public decimal RentalTaxRate { get; set; }

        [JsonIgnore] public decimal PurchaseTaxRate { get; set; }

        [JsonIgnore] public string State { get; set; }

        public ProductRentalPrice RentalPriceDefault { get; set; }

        public ProductRentalPrice RentalPrice { get; set; }

        public List<ProductRentalPrice> MultiNightRentalPrices { get; set; } = new List<ProductRentalPrice>();

        public ProductPurchasePrice PurchasePrice { get; set; }

        public ProductPricing(long productId, PriceLevelType priceLevelType, decimal rentalTaxRate,
            decimal purchaseTaxRate, string state)
        {
            ProductId = productId;
            Format = priceLevelType;
            RentalTaxRate = rentalTaxRate;
            PurchaseTaxRate = purchaseTaxRate;
            State = state;
        }

        public void Load(DefaultPricingData defaultPricingData, RentalPricingByPriceData rentalPricingByPriceData,
            PurchasePricingByPriceData purchasePricingByPriceData)
        {
            // One timestamp is shared so that all three selections judge whether an entry is
            // active at the same instant.
            var dt = DateTime.Now;

            UpdateRentalPriceDefault(defaultPricingData, dt);
            UpdateRentalPrice(rentalPricingByPriceData, dt);
            UpdatePurchasePrice(purchasePricingByPriceData, dt);
        }

        private void UpdateRentalPriceDefault(DefaultPricingData defaultPricingData, DateTime dt)
        {
            if (defaultPricingData == null)
            {
                return;
            }

            // Pairs each format group with its prices and keeps prices active at dt (started on or
            // before it, no end or an end after it). The group must match Format, or be
            // Title-level with a value equal to ProductId. The latest start wins, then the lowest
            // LocationRank, then the lowest InitialNight.
            var prp = defaultPricingData.FormatPricing
                .SelectMany(f => f.Prices, (f, p) => new {f, p})
                .Where(a => a.p.StartDate <= dt && (!a.p.EndDate.HasValue || a.p.EndDate.Value > dt) &&
                            (a.f.Name == Format || (a.f.Name == PriceLevelType.Title &&
                             Convert.ToInt32(a.p.PriceLevelTypeValue) == ProductId)))
                .OrderByDescending(a => a.p.StartDate)
                .ThenBy(a => a.p.LocationRank)
                .ThenBy(a => a.p.InitialNight)
                .Select(a => a.p)
                .FirstOrDefault();

            // With no active match, RentalPriceDefault keeps whatever it held before, which is
            // null on a fresh instance.
            if (prp == null)
            {
                return;
            }

            RentalPriceDefault = AdjustRentalPrice(prp.ToProductRentalPrice());
        }

        private void UpdateRentalPrice(RentalPricingByPriceData rentalPricingByPriceData, DateTime dt)
        {
            if (rentalPricingByPriceData == null)
            {
                // there is no pricing by price data so just use the default pricing
                RentalPrice = RentalPriceDefault;
                return;
            }

            // Same activity and level filter as the default, but the levels hang under each
            // pricing entry. The entries are kept as a list because both the single-night and
            // multi-night choices below draw from it.
            var prp = rentalPricingByPriceData.RentalPricing
                .SelectMany(p => p.PriceLevel, (p, l) => new {p, l})
                .Where(a => a.p.StartDate <= dt && (!a.p.EndDate.HasValue || a.p.EndDate.Value > dt) &&
                            (a.l.PriceLevelType == Format || (a.l.PriceLevelType == PriceLevelType.Title &&
                             Convert.ToInt32(a.l.PriceLevelTypeValue) == ProductId)))
                .OrderByDescending(a => a.p.StartDate)
                .ThenBy(a => a.p.LocationRank)
                .ThenBy(a => a.p.InitialNight)
                .Select(a => a.p)
                .ToList();

            // Only one-day entries may replace the standard rental price. Longer ones become
            // multi-night offers below.
            var prpInitial1 = prp
                .Where(pInitial => pInitial.InitialDays == 1)
                .OrderByDescending(pInitial => pInitial.StartDate)
                .ThenBy(pInitial => pInitial.LocationRank)
                .ThenBy(pInitial => pInitial.InitialNight)
                .FirstOrDefault();

            if (prpInitial1 == null)
            {
                // there is no overriding single night price so just use the default pricing
                RentalPrice = RentalPriceDefault;
            }
            else
            {
                // Tax is applied before the defaults are copied, so every value copied in below is
                // already tax-inclusive.
                var rp = AdjustRentalPrice(prpInitial1.ToProductRentalPrice());

                // A price test becomes its own comparison base, so it never appears cheaper than
                // itself. IsDeal is false for it regardless.
                if (rp.IsPriceTest)
                {
                    // override the default with the new price test
                    rp.DefaultInitialNight = rp.InitialNight;
                    rp.DefaultExtraNight = rp.ExtraNight;
                }
                else if (RentalPriceDefault != null)
                {
                    // Not a price test, so the comparison base is the default price; IsDeal then
                    // compares against it. Without a default price, the price's own defaults are
                    // kept.
                    rp.DefaultInitialNight = RentalPriceDefault.InitialNight;
                    rp.DefaultExtraNight = RentalPriceDefault.ExtraNight;
                }

                RentalPrice = rp;
            }

            // what's left is the multi night prices available for this title/item
            var prpInitialN = prp
                .Where(pInitial => pInitial.InitialDays > 1)
                .OrderByDescending(pInitial => pInitial.StartDate)
                .ThenBy(pInitial => pInitial.LocationRank)
                .ThenBy(pInitial => pInitial.InitialNight)
                .ToList();

            // Cleared first so that a repeated Load replaces the offers rather than appending to
            // them.
            MultiNightRentalPrices.Clear();
            prpInitialN.ForEach(mnp =>
            {
                var rp = AdjustRentalPrice(mnp.ToProductRentalPrice());

                // While a single-night price test is running, multi-night offers are compared
                // against the test price instead of the default.
                if (RentalPrice != null && RentalPrice.IsPriceTest)
                {
                    // override the default with the overriding price test for multi night prices
                    rp.DefaultInitialNight = RentalPrice.InitialNight;
                    rp.DefaultExtraNight = RentalPrice.ExtraNight;
                }
                else if (RentalPriceDefault != null)
                {
                    rp.DefaultInitialNight = RentalPriceDefault.InitialNight;
                    rp.DefaultExtraNight = RentalPriceDefault.ExtraNight;
                }

                MultiNightRentalPrices.Add(rp);
            });
        }

        private void UpdatePurchasePrice(PurchasePricingByPriceData purchasePricingByPriceData, DateTime dt)
        {
            if (purchasePricingByPriceData == null)
            {
                return;
            }

            // Pairs each purchase entry with the titles it covers and keeps active entries listing
            // ProductId. The latest start wins, and among equal starts the lowest PurchasePrice
            // wins.
            var ppp = purchasePricingByPriceData.PurchasePricing
                .SelectMany(p => p.Titles, (p, t) => new {p, t})
                .Where(a => a.t == ProductId && a.p.StartDate <= dt &&
                            (!a.p.EndDate.HasValue || a.p.EndDate.Value > dt))
                .OrderByDescending(a => a.p.StartDate)
                .ThenBy(a => a.p.PurchasePrice)
                .Select(a => a.p)
                .FirstOrDefault();

            // With no active match, PurchasePrice keeps its previous value.
            if (ppp == null)
            {
                return;
            }

            PurchasePrice = AdjustPurchasePrice(ppp.ToProductPurchasePrice());
        }

        private decimal AdjustPrice(decimal price, decimal taxRate)
        {
            // Multiplies by one plus the percentage rate and rounds to cents with Math.Round's
            // default to-even rounding. For example, 3.00 at 6 gives 3.18, and 1.99 at 5.75 gives
            // 2.104425, which rounds to 2.10.
            return Math.Round(price * (taxRate / 100.0m + decimal.One), 2);
        }

        private ProductRentalPrice AdjustRentalPrice(ProductRentalPrice rp)
        {
            if (rp == null)
            {
                return null;
            }

            // Only MD prices are made tax-inclusive, compared case-insensitively. Every other
            // state gets the object back unchanged.
            if (State.ToUpper() != "MD")
            {
                return rp;
            }

            // A zero rate would leave every amount unchanged, so the adjustment is skipped.
            if (RentalTaxRate == decimal.Zero)
            {
                return rp;
            }

            rp.InitialNight = AdjustPrice(rp.InitialNight, RentalTaxRate);
            rp.ExtraNight = AdjustPrice(rp.ExtraNight, RentalTaxRate);
            rp.ExpirePrice = AdjustPrice(rp.ExpirePrice, RentalTaxRate);
            rp.NonReturnPrice = AdjustPrice(rp.NonReturnPrice, RentalTaxRate);
            // The defaults are adjusted too, so IsDeal compares tax-inclusive figures on both
            // sides.
            rp.DefaultInitialNight = AdjustPrice(rp.DefaultInitialNight, RentalTaxRate);
            rp.DefaultExtraNight = AdjustPrice(rp.DefaultExtraNight, RentalTaxRate);
            return rp;
        }

        private ProductPurchasePrice AdjustPurchasePrice(ProductPurchasePrice pp)
        {
            // Unlike rentals, a zero rate is not skipped here: the price is still rounded to two
            // places.
            if (State.ToUpper() != "MD")
            {
                return pp;
            }

            pp.PurchasePrice = AdjustPrice(pp.PurchasePrice, PurchaseTaxRate);
            return pp;
        }
    }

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

        /// <summary>
        /// Uses the same cut-off that UpdateRentalPrice uses to route entries into
        /// MultiNightRentalPrices.
        /// </summary>
        public bool IsMultiNightPrice => InitialDays > 1;

        /// <summary>
        /// For example, InitialNight 1.50 against a DefaultInitialNight of 2.00 is a deal, unless
        /// the price is a price test.
        /// </summary>
        public bool IsDeal => !IsPriceTest && InitialNight < DefaultInitialNight;

        public bool IsPriceTest => HasAttribute(PricingAttributes.PriceTest);

        /// <summary>
        /// Every amount and count must be positive, so a zero night price or zero NonReturnDays
        /// makes the price invalid.
        /// </summary>
        [JsonIgnore] public bool IsValid => InitialNight > decimal.Zero
                                            && InitialDays >= 1
                                            && ExtraNight > decimal.Zero
                                            && NonReturnDays > 0
                                            && NonReturnPrice > decimal.Zero;

        private bool HasAttribute(PricingAttributes pa)
        {
            if (!Attributes.HasValue)
            {
                return false;
            }

            // Attributes is stored as a short and read as a PricingAttributes flag set. A missing
            // value means no flags are set.
            return ((PricingAttributes)Attributes.Value).HasFlag(pa);
        }
    }

    public class ProductPurchasePrice
    {
        public decimal PurchasePrice { get; set; }
        /// <summary>
        /// A purchase price of zero still counts as valid, unlike rental prices, which must be
        /// strictly positive.
        /// </summary>
        [JsonIgnore] public bool IsValid => PurchasePrice >= decimal.Zero;
    }
}
