/*
 * Result of saving the selected planogram, which stays at status OK until an error overwrites it.
 */
using KioskClientService.API.App;
using Microsoft.AspNetCore.Mvc;
using System.Net;

namespace KioskClientService.API.Services.Planograms
{
    public class SavePlanogramInfoResponse : ApiBaseResponse
    {
        public SavePlanogramInfoResponse() : base(HttpStatusCode.OK)
        {
        }
    }
}
