using System;

namespace ProductPricing.Model
{
    /// <summary>
    /// Shared information for the different types of pricing.
    /// </summary>
    public interface IPricing 
    {
        /// <summary>
        /// The pricing id.
        /// </summary>
        long PricingId { get; set; }

        /// <summary>
        /// The product price id.
        /// </summary>
        long ProductPriceId { get; set; }

        /// <summary>
        /// The start date and time for the window where this price is useable.
        /// </summary>
        DateTime StartDate { get; set; }

        /// <summary>
        /// The end date and time for the window where this price is useable.
        /// </summary>
        DateTime? EndDate { get; set; }

        /// <summary>
        /// The priority for which an area a price takes precedence over the base. Higher the number, more specific the area.
        /// </summary>
        int LocationRank { get; set; }

        /// <summary>
        /// The limiting window a price is active on a Kiosk.
        /// Null represents that it is an INVALID value.
        /// </summary>
        byte? DaysOfWeek { get; set; }

        /// <summary>
        /// The start time on the Kiosk for which the price is valid.
        /// Null limits as being active, but does not give an explicit start time. Same for EndTime if it is null, but StartTime is not.
        /// </summary>
        TimeSpan? StartTime { get; set; }

        /// <summary>
        /// The end time that the price is valid on a Kiosk.
        /// </summary>
        TimeSpan? EndTime { get; set; }
    }
} 
