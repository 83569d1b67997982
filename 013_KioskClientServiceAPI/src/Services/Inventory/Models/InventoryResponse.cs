using System;
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Inventory.Models
{
    public class InventoryResponse : BaseResponse
    {
        public InventoryResponse() : base(StatusCodes.Status200OK)
        {
        }

        public Guid MessageId { get; set; }

        /// <summary>
        /// Only status and errors are logged, never the message id or other body fields.
        /// </summary>
        public override object Scrub()
        {
            var payload = new { StatusCode, Errors };
            return payload.ToJson();
        }

        /// <summary>
        /// Replayable is true, but this class does not declare IReplayableApiCall.
        /// </summary>
        public bool Replayable => true;
    }
}
