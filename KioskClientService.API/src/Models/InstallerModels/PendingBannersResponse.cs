/*
 * Status-200 response whose Banners list is created empty and is get-only, so callers add to it
 * rather than replace it.
 */
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.InstallerModels
{
    public class PendingBannersResponse : BaseResponse
    {
        public PendingBannersResponse() : base(200)
        {
            this.Banners = new List<Banner>();
        }

        public List<Banner> Banners { get; }
    }
}
