using System;

namespace ProductPricing.Model
{
    /// <summary>
    /// The days of the week with Saturday being the max value.
    /// </summary>
    [Flags]
    public enum DaysOfWeek
    {
        /// <summary>
        /// The day is not set.
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// Sunday.
        /// </summary>
        Sunday = 1,
        /// <summary>
        /// Monday.
        /// </summary>
        Monday = 2,
        /// <summary>
        /// Tuesday.
        /// </summary>
        Tuesday = 4,
        /// <summary>
        /// Wednesday.
        /// </summary>
        Wednesday = 8,
        /// <summary>
        /// Thursday.
        /// </summary>
        Thursday = 16,
        /// <summary>
        /// Friday.
        /// </summary>
        Friday = 32,
        /// <summary>
        /// Saturday.
        /// </summary>
        Saturday = 64
    }
}
