/*
 * Result types for the installer lookups, each with a Success flag and the items found. Every list
 * property starts as an empty list, so a response built without items yields an empty list rather
 * than null.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Installer
{
    public class OpsMarketResponse
    {
        public bool Success { get; set; }

        public string OpsMarket { get; set; }

        public string KaseyaServer { get; set; }
    }

    public class PendingStatesResponse
    {
        public bool Success { get; set; }

        public List<PendingState> States { get; set; } = new List<PendingState>();
    }

    public class PendingState
    {
        /// <summary>
        /// A short here, while the stateId the installer calls take is an int; a short widens to
        /// int implicitly.
        /// </summary>
        public short Id { get; set; }

        public string Description { get; set; }
    }

    public class PendingBannersResponse
    {
        public bool Success { get; set; }

        public List<PendingBanner> Banners { get; set; } = new List<PendingBanner>();
    }

    public class PendingBanner
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class PendingKiosksResponse
    {
        public bool Success { get; set; }

        public List<PendingKiosk> PendingKiosks { get; set; } = new List<PendingKiosk>();
    }

    public class PendingKiosk
    {
        public int Id { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// Kept as a string, not a DateTime, so it is shown as received and not parsed.
        /// </summary>
        public string DueTime { get; set; }

        public string MarketName { get; set; }

        public string KaseyaMarketName { get; set; }
    }
}
