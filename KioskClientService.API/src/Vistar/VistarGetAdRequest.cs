/*
 * The request body asking Vistar for ads for a device, venue and set of display areas.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Vistar
{
    public class VistarGetAdRequest
    {
        public string device_id { get; set; }
        public bool direct_connection { get; set; }
        public List<VistarDeviceAttribute> device_attribute { get; set; }
        public List<VistarDisplayArea> display_area { get; set; }
        public long display_time { get; set; }
        public string venue_id { get; set; }

        public string network_id { get; set; }
        public string api_key { get; set; }
        /// <summary>
        /// The coordinates are nullable and are the only fields this type has that
        /// VistarGetAssetRequest lacks.
        /// </summary>
        public float? latitude { get; set; }
        public float? longitude { get; set; }


    }
}
