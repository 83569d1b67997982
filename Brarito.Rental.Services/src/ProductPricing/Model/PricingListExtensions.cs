using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductPricing.Model
{
    /// <summary>
    /// The price rows in force at a time. A row is in force from its start date until its end date, on its days of
    /// the week (none set: every day) and within its start and end time (none: all day). Of the rows in force for a
    /// title the best-ranked location wins (lowest LocationRank), then the latest start.
    /// </summary>
    public static class PricingListExtensions
    {
        public static DefaultRentalPricing GetActiveDefaultRentalPricing(this List<DefaultRentalPricing> list, DateTime dt, long titleId, PriceLevelType priceLevelType)
        {
            return Best(list.Where(p => IsActive(p, dt) && IsForTitle(p.PriceLevelType, p.PriceLevelTypeValue, titleId, priceLevelType)));
        }

        /// <summary>
        /// The one-night rental price (a row of one initial day).
        /// </summary>
        public static RentalPricing GetActiveRentalPricing(this List<RentalPricing> list, DateTime dt, long titleId, PriceLevelType priceLevelType)
        {
            return Best(ActiveRentals(list, dt, titleId, priceLevelType).Where(p => p.InitialDays <= 1));
        }

        /// <summary>
        /// The multi-night rental prices (rows of more than one initial day), by their number of days.
        /// </summary>
        public static List<RentalPricing> GetActiveMNPRentalPricing(this List<RentalPricing> list, DateTime dt, long titleId, PriceLevelType priceLevelType)
        {
            return ActiveRentals(list, dt, titleId, priceLevelType).Where(p => p.InitialDays > 1)
                .GroupBy(p => p.InitialDays).Select(Best).OrderBy(p => p.InitialDays).ToList();
        }

        /// <summary>
        /// The purchase price of the product; with useLowestPrice the lowest price in force wins.
        /// </summary>
        public static PurchasePricing GetActivePurchasePricing(this List<PurchasePricing> list, DateTime dt, long titleId, bool useLowestPrice)
        {
            var active = list.Where(p => p.ProductId == titleId && p.StartDate <= dt && (p.EndDate == null || dt < p.EndDate) && IsOnDay(p.DaysOfWeek, p.StartTime, p.EndTime, dt));
            return useLowestPrice ? active.OrderBy(p => p.PurchasePrice).FirstOrDefault() : Best(active);
        }

        private static IEnumerable<RentalPricing> ActiveRentals(List<RentalPricing> list, DateTime dt, long titleId, PriceLevelType priceLevelType)
        {
            return list.Where(p => IsActive(p, dt) && IsForTitle(p.PriceLevelType, p.PriceLevelTypeValue, titleId, priceLevelType));
        }

        private static T Best<T>(IEnumerable<T> rows) where T : IPricing
        {
            return rows.OrderBy(p => p.LocationRank).ThenByDescending(p => p.StartDate).FirstOrDefault();
        }

        /// <summary>
        /// Title 0 asks for the level's default (a row naming no title); another title for the row naming it.
        /// </summary>
        private static bool IsForTitle(PriceLevelType rowLevel, string rowValue, long titleId, PriceLevelType priceLevelType)
        {
            return rowLevel == priceLevelType && (titleId == 0 ? string.IsNullOrEmpty(rowValue) : rowValue == titleId.ToString());
        }

        private static bool IsActive(IRentalPricing p, DateTime dt)
        {
            return p.StartDate <= dt && (p.EndDate == null || dt < p.EndDate) && IsOnDay(p.DaysOfWeek, p.StartTime, p.EndTime, dt);
        }

        private static bool IsOnDay(byte? daysOfWeek, TimeSpan? startTime, TimeSpan? endTime, DateTime dt)
        {
            bool day = (daysOfWeek ?? 0) == 0 || ((DaysOfWeek)daysOfWeek.Value).HasFlag((DaysOfWeek)(1 << (int)dt.DayOfWeek));
            return day && (startTime == null || dt.TimeOfDay >= startTime) && (endTime == null || dt.TimeOfDay < endTime);
        }
    }
}
