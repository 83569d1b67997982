using System;
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Inventory.Models
{
    public class InventoryResponse : BaseResponse, IReplayableApiCall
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
        /// Always true: a failed disc action or disc fraud call is queued and replayed later.
        /// </summary>
        public bool Replayable => true;
    }
}
