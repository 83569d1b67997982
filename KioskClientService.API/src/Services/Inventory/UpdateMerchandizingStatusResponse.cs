/*
 * Defaults to status 200 and carries the outcome of a merchandizing status update.
 * InventoryService fills FailedBarcodes and Error from the API body. The response is always marked
 * replayable. Scrub serializes the whole object, including the failed entries.
 */
using System.Collections.Generic;
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Inventory
{
    public class UpdateMerchandizingStatusResponse : BaseResponse, IMessageScrub, IReplayableApiCall
    {
        public UpdateMerchandizingStatusResponse() : base(StatusCodes.Status200OK)
        {
            
        }

        public UpdateMerchandizingStatusResponse(int statusCode) : base(statusCode)
        {
        }

        public List<MerchandStatusUpdate> FailedBarcodes { get; set; }

        public string Error { get; set; }

        public bool Replayable => true;

        public override object Scrub()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
