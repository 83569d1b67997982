/*
 * Response for the kiosk titles count call, with one entry per kiosk. Each entry maps long keys to
 * int counts. The list starts out empty so the service can append to it directly.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Inventory.Models
{
    public class KioskTitlesCountResponse : ApiBaseResponse
    {
        public Guid? MessageId { get; set; }

        public List<_KioskTitlesCount> KioskTitlesCount { get; set; } = new List<_KioskTitlesCount>();

        public override object Scrub()
        {
            return this.ToJson();
        }

        public class _KioskTitlesCount
        {
            public long KioskId { get; set; }

            /// <summary>
            /// A public field rather than a property; Newtonsoft still serializes it, because it
            /// includes public fields by default.
            /// </summary>
            public Dictionary<long, int> TitlesCount = new Dictionary<long, int>();
        }
    }
}
