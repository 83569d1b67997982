/*
 * Records one client event type with a time defaulting to the local time at construction.
 */
using KioskClientService.API.Services.Analytics;
using System;

namespace KioskClientService.API.Services.Analytics
{
    public class ServiceEvent
    {
        public KioskDataService.KioskClientEvent EventType { get; set; }

        public DateTime? EventTime { get; set; } = DateTime.Now;
    }
}
