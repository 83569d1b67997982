using System;

namespace KioskClientService.API.Vistar
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Convert a UTC Epoch time to the local system's local time
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="unixTime"></param>
        /// <returns></returns>
        public static DateTime GetLocalFromUtcUnixTime(this DateTime dateTime, long unixTime)
        {
            return DateTime.UnixEpoch.AddSeconds(unixTime).ToLocalTime();
        }

        /// <summary>
        /// Seconds will be set to zero
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static DateTime StripSeconds(this DateTime dateTime)
        {
            // Milliseconds and ticks are kept: 10:15:42.5 becomes 10:15:00.5.
            return dateTime.AddSeconds(-dateTime.Second);
        }

        /// <summary>
        /// Convert a UTC DateTime to a UTC Epoch time
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ToUtcUnixTime(this DateTime dateTime)
        {
            // An Unspecified Kind is treated as local time by ToUniversalTime and is shifted by
            // the machine's offset.
            if (dateTime.Kind != DateTimeKind.Utc)
            {
                dateTime = dateTime.ToUniversalTime();
            }

            // Flooring rounds pre-epoch times with a fraction toward the past, so half a second
            // before the epoch gives -1.
            return (long)Math.Floor((dateTime - DateTime.UnixEpoch).TotalSeconds);
        }
    }
}
