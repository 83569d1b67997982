/*
 * Builds the HTTP headers sent with kiosk cloud requests: an activity id, the kiosk's current UTC
 * offset, an optional kiosk id, and an optional auth header whose name comes from AuthHeader and
 * whose value comes from APIKey.
 */
using KioskClientService.API.App;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Configuration
{
    public class KioskCloudClientConfiguration
    {
        private static string _timeZoneOffset { get; set; }

        internal const string ACTIVITY_ID_HEADER_KEY = "x-brarito-activityid";
        internal const string KIOSK_ID_HEADER_KEY = "x-brarito-kioskid";
        internal const string KIOSK_TIMEZONE_OFFSET_HEADER_KEY = "x-brarito-kiosk-timezone-offset";

        public string AuthHeader { get; set; }
        public string APIKey { get; set; }

        public List<Header> GetKioskCloudHeaders(Guid? activityId = null, long? kioskId = null)
        {
            List<Header> headers = new List<Header>();

            // A caller that passes no activity id gets a fresh GUID on each call, so separate
            // calls share no id.
            headers.Add(new Header(ACTIVITY_ID_HEADER_KEY, activityId == null ? Guid.NewGuid().ToString() : activityId.ToString()));
            headers.Add(new Header(KIOSK_TIMEZONE_OFFSET_HEADER_KEY, GetKioskTimeZoneOffset()));

            if (kioskId != null)
            {
                headers.Add(new Header(KIOSK_ID_HEADER_KEY, kioskId.ToString()));
            }

            // The auth header is added only when both values are non-blank. AuthHeader is used as
            // the header name and APIKey as its value.
            if (!string.IsNullOrWhiteSpace(AuthHeader) && !string.IsNullOrWhiteSpace(APIKey))
            {
                headers.Add(new Header(AuthHeader, APIKey));
            }

            return headers;
        }

        private static string GetKioskTimeZoneOffset()
        {
            // Computed for each request, so a daylight-saving change is followed. For example, -5h
            // gives "-05:00" and +5:30 gives "05:30", with no plus sign.
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // Hours keeps its sign while the minutes go through Math.Abs, so for -5:30 the result
            // is "-05:30" with the sign only once, at the front.
            _timeZoneOffset = offset.Hours.ToString("00") + ":" + Math.Abs(offset.Minutes).ToString("00");
            return _timeZoneOffset;
        }
    }
}
