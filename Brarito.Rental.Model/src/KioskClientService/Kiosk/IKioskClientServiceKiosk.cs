/*
 * Nearby-kiosk data. LoadNearbyKiosks returns nothing, so its effect shows only through the
 * NearbyKiosks, DualKiosk, HasDual and KioskLabel properties. GetNearbyKiosks returns a list for
 * any given kiosk id, in a blocking and a Task form.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Kiosk
{
    public interface IKioskClientServiceKiosk
    {
        List<NearbyKiosk> NearbyKiosks { get; }

        NearbyKiosk DualKiosk { get; }

        bool HasDual { get; }

        string KioskLabel { get; }

        void LoadNearbyKiosks();

        IKioskClientServiceNearbyKiosksResponse GetNearbyKiosks(long kioskId);

        Task<IKioskClientServiceNearbyKiosksResponse> GetNearbyKiosksAsync(long kioskId);
    }

    public interface IKioskClientServiceNearbyKiosksResponse
    {
        Guid MessageId { get; }

        List<NearbyKiosk> Kiosks { get; }
    }

    public class NearbyKiosk
    {
        public long KioskId { get; set; }

        public bool IsDual { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// A decimal, so distances compare and round exactly.
        /// </summary>
        public decimal DistanceMiles { get; set; }
    }
}
