/*
 * Groups an ad, its screen location, the file path of its stored asset, a request time and a
 * requested flag.
 */
using KioskClientService.API.Services.Ads;
using System;

namespace KioskClientService.API.Ads
{
    public class CachedAdvertisement
    {
        public Advertisement Advertisement { get; set; }
        public AdLocation AdLocation { get; set; } 
        public DateTime RequestedTime { get; set; }
        public string AssetPath { get; set; } 
        public bool Requested { get; set; }
    }
}
