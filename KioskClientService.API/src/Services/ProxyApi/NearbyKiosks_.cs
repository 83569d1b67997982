/*
 * Request and response shapes for looking up the kiosks near a given kiosk. Both Scrub methods
 * return compact JSON for logging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using KioskClientService.API.App;
using KioskClientService.API.Validation;

namespace KioskClientService.API.Services.ProxyApi
{
    public class NearbyKiosksRequest : BaseRequest, IMessageScrub
    {
        /// <summary>
        /// Required never fails on a non-nullable Guid or long, so NotDefault is what rejects an
        /// empty Guid or a zero id.
        /// </summary>
        [Required]
        [NotDefault]
        public Guid MessageId { get; set; }
        [Required]
        [NotDefault]
        public long KioskId { get; set; }
        public object Scrub()
        {
            return this.ToJson();
        }
        
    }

    public class NearbyKiosksResponse : KioskClientService.API.App.ApiBaseResponse
    {
        public Guid? MessageId { get; set; }
        public override object Scrub()
        {
            return this.ToJson();
        }
        /// <summary>
        /// Starts as an empty list, so an unfilled response serializes an empty array instead of
        /// null.
        /// </summary>
        public List<NearbyKiosk> Kiosks { get; set; } = new List<NearbyKiosk>();

        public class NearbyKiosk
        {
            [Required]
            [NotDefault]
            public long KioskId { get; set; }
            public bool IsDual { get; set; }
            public string Label { get; set; }
            public string LocationName { get; set; }
            public LocationType LocationType { get; set; }
            public string Address { get; set; }
            public decimal DistanceMiles  { get; set; }
        }
    }
}
