/*
 * Response to a nearby-kiosks request, holding the request's message id and the kiosks returned.
 * Kiosks starts as an empty list, not null.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskClientService.Kiosk;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Kiosk
{
    public class KioskClientServiceNearbyKiosksResponse : ApiBaseResponse, IKioskClientServiceNearbyKiosksResponse
    {
        public Guid MessageId { get; set; }
        public List<NearbyKiosk> Kiosks { get; set; } = new List<NearbyKiosk>();
    }
}
