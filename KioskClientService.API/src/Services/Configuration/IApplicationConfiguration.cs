/*
 * Ad locations to preload, given both as one flat list and as lists keyed by view name.
 */
using System.Collections.Generic;
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// Configuration settings from configuration/application.json
    /// </summary>
    public interface IApplicationConfiguration
    {
        List<AdLocation> AdsToPreload { get; }
        /// <summary>
        /// Example: a key for a welcome view could map to a list holding Welcome and PleaseWait.
        /// </summary>
        Dictionary<string, List<AdLocation>> AdsToPreloadByView { get; }
    }
}
