/*
 * Base analytics request stamped with local time at construction, and a formatter giving date,
 * 24-hour time and an offset such as +02:00.
 */
using KioskClientService.API.App;
using System;

namespace KioskClientService.API.Services.Analytics
{
    public class BaseAnalyticsRequest
    {
        public DateTimeOffset LocalTime = DateTimeOffset.Now;
        public long KioskId { get; set; }
    }

    public static class BaseAnalyticsExtensions
    {
        public static string ToTimestampTzString(this DateTimeOffset date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:sszzz");
        }
    }
}
