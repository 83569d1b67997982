/*
 * Status-200 response listing pending kiosks. The list starts empty and, being get-only, is filled
 * in place.
 */
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.InstallerModels
{
    public class PendingKiosksResponse : BaseResponse
    {
        public PendingKiosksResponse() : base(200)
        {
            this.PendingKiosks = new List<PendingKiosk>();
        }

        public List<PendingKiosk> PendingKiosks { get; }
    }
}
