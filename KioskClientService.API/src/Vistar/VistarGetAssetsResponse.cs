/*
 * Holds Vistar's asset list, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Vistar
{
    public class VistarGetAssetsResponse
    {
        public List<VistarAsset> asset { get; set; } = new List<VistarAsset>(); 
    }
}
