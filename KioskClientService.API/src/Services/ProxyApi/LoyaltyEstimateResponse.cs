/*
 * Carries per-product loyalty point estimates. The server form adds a single error string. The
 * client form adds a success flag, an error list, ids and an HTTP status, copies items from a
 * server response and turns itself into an MVC ObjectResult.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.ProxyApi
{
    public class ItemEstimation
    {
        public long ProductId { get; set; }
        public int Points { get; set; }
    }

    public abstract class BaseLoyaltyResponse
    {
        public List<ItemEstimation> Items = new List<ItemEstimation>();

    }
    public class ServerLoyaltyResponse : BaseLoyaltyResponse
    {
        public string Error { get; set; }
    }

    public class ClientLoyaltyResponse : BaseLoyaltyResponse
    { 
        /// <summary>
        /// Starts as true. Only SetError sets it to false, and only FromServerResponse sets it back
        /// to true.
        /// </summary>
        public bool Success { get;private set; } = true;
        public List<Error> Errors { get; set; } = new List<Error>();

        /// <summary>
        /// Left out of the JSON body, but ToObjectResult uses it as the HTTP status.
        /// </summary>
        [JsonIgnore]
        public System.Net.HttpStatusCode StatusCode { get; set; }

        public Guid MessageId { get; set; }
        public long KioskId { get; set; }

        public ClientLoyaltyResponse(Guid messageId, long kioskId)
        {
            MessageId = messageId;
            KioskId = kioskId;
        }

        /// <summary>
        /// Replaces all earlier state: errors are cleared and items are replaced, not appended.
        /// Calling it twice leaves only the second response's items.
        /// </summary>
        public void FromServerResponse(ServerLoyaltyResponse source)
        {
            Success = true;
            Errors.Clear();
            this.Items.Clear();
            this.Items.AddRange(source.Items);
        }

        /// <summary>
        /// Errors accumulate, so two calls leave two entries and Success false.
        /// </summary>
        public void SetError(string code, string message)
        {
            Success = false;
            Errors.Add(new Error { Code = code, Message = message });
        }

        public ObjectResult ToObjectResult()
        {
            return new ObjectResult(this) { StatusCode = (int)this.StatusCode };
        }
    }
}
