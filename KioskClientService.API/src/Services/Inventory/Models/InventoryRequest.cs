/*
 * Request bodies for the inventory sync, disc action and disc fraud calls. They share MessageId
 * and KioskId, which InventoryApiClient also sends as the activity id and kiosk id headers. Every
 * collection starts out empty, so a new request serializes an empty list or map rather than null.
 * The DisallowNull settings make Newtonsoft reject a null value for these collections.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Inventory.Models
{
    public abstract class InventoryBaseRequest
    {
        public Guid MessageId { get; set; }
        public long KioskId { get; set; }
    }

    public class DiscActionRequest : InventoryBaseRequest
    {
        [JsonProperty(Required = Required.DisallowNull)]
        public List<Dictionary<string, string>> Actions { get; set; } = new List<Dictionary<string, string>>();
        public string UserName { get; set; }
        public string JobName { get; set; }
        public DateTime ActionDate { get; set; }
    }

    public class DiscFraudRequest : InventoryBaseRequest
    {
        public string Barcode { get; set; }
        public DateTime TransactionDate { get; set; }
        [JsonProperty(Required = Required.DisallowNull)]
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class InventorySnapshotRequest : InventoryBaseRequest
    {
        [JsonProperty(Required = Required.DisallowNull)]
        public List<InventoryItem> Discs { get; set; } = new List<InventoryItem>();
    }
}
