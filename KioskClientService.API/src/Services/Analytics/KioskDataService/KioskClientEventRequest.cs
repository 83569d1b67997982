/*
 * Payload for a kiosk client event. It carries the kiosk id, the version of the assembly that
 * contains this type, the event type serialized as its enum name, and the event time.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace KioskClientService.API.Services.Analytics.KioskDataService
{
    public class KioskClientEventRequest
    {
        public KioskClientEventRequest(long kioskId, KioskClientEvent eventType, DateTime? eventTime)
        {
            KioskId = kioskId;
            AssemblyVersion = GetType().Assembly.GetName().Version.ToString();
            EventType = eventType;
            // With no time given, EventTime keeps its initializer, the local time at construction.
            if (eventTime.HasValue)
            {
                EventTime = eventTime.Value;
            }
        }

        public long KioskId { get; set; }
        public string AssemblyVersion { get; set; }
        public DateTime EventTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Computed on every read; ToUniversalTime treats a value of Unspecified kind as local
        /// time.
        /// </summary>
        public DateTime EventTimeUtc { get => EventTime.ToUniversalTime(); }
        [JsonConverter(typeof(StringEnumConverter))]
        public KioskClientEvent EventType { get; set; }
    }
}
