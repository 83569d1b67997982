/*
 * Sync state kept in the persistent data cache: the server's planogram list, the newest change
 * time seen and two flags.
 */
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Planograms
{
    public class SyncPlanogramInfo : IPersistentData
    {
        public bool ForceDownload { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance never has a null list.
        /// </summary>
        public List<PlanogramInfo> Planograms { get; set; } = new List<PlanogramInfo>();
        public DateTime LatestChange { get; set; }
        /// <summary>
        /// Stays false until the files are downloaded.
        /// </summary>
        public bool SyncComplete { get; set; }
    }
}
