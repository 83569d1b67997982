/*
 * Holds the proxy's planogram list in a response that starts as HTTP 200 OK. Each entry names a
 * file with its type, start date, last UTC update time and presigned URL.
 */
using KioskClientService.API.App;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using System.Net;

namespace KioskClientService.API.Services.ProxyApi
{
    public class GetPlanogramsResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// The list is get-only and created empty, so it is never null.
        /// </summary>
        public List<PlanogramInfo> Planograms { get; } = new List<PlanogramInfo>();

        public GetPlanogramsResponse() : base(HttpStatusCode.OK)
        {
        }
    }

    public class PlanogramInfo
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public string FileType { get; set; }
        public string Filename { get; set; }
        public DateTime LastUpdateUtc { get; set; }
        public string PresignedUrl { get; set; }
    }   
}
