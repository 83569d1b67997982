/*
 * Asks for the campaigns changed since LastSyncTime; a null value leaves the time unset.
 */
using System;
namespace KioskClientService.API.Services.ProxyApi
{
    public class PostKioskCampaignsRequest
    {
        public DateTime? LastSyncTime { get; set; }
    }
}
