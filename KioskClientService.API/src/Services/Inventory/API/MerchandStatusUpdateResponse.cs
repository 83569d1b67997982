/*
 * Carries a list of MerchandStatusUpdate items plus error and hostName strings, and implements the
 * IMessageScrub contract.
 */
using KioskClientService.API.App;
using KioskClientService.API.Data;
using KioskClientService.API.Infrastructure.Repository.Sql.Oltp;
using KioskClientService.API.Models.DataModels;
using KioskClientService.API.Models.During;
using KioskClientService.API.Models.Inventory.API;
using KioskClientService.API.Models.IO;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace KioskClientService.API.Services.Inventory.API
{
    public class MerchandStatusUpdateResponse : IMessageScrub
    {
        public System.Collections.Generic.List<MerchandStatusUpdate> Data { get; set; }
        public string error { get; set; }
        public string hostName { get; set; }

        public object Scrub()
        {
            // Returns the whole object serialized to a JSON string with nothing removed. The
            // lowercase property names appear in the JSON as written.
            return JsonConvert.SerializeObject(this);
        }
    }
}
