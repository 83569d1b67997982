/*
 * Models a kiosk opt-in request as a list of items, each naming a contact method and its data,
 * plus a response that marks itself replayable when it failed. Unlike the email payload, Scrub
 * here returns the copied object itself rather than JSON, and only each item's contact data is
 * masked.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.HttpQueue;

namespace KioskClientService.API.Models
{
    public class OptInItem
    {
        public long ItemId { get; set; }
        public KioskOptIntItemType Item_Type { get; set; }
        public OptInMethodType OptInMethodType { get; set; }
        public string OptInMethodData { get; set; }           // email address or phone
        public string TemplateName { get; set; }              // email template name
        public string CampaignName { get; set; }
    }

    public class KioskOptInPayload : IMessageScrub
    {
        public Guid MessageId { get; set; }
        public long KioskId { get; set; }
        public DateTime RequestDate { get; set; }

        public List<OptInItem> OptInItems { get; set; } = new List<OptInItem>();

        /// <summary>
        /// Builds a new payload and a new item list, so masking never changes the caller's items.
        /// An empty OptInItems yields a copy with an empty list.
        /// </summary>
        public object Scrub()
        {
            var result = new KioskOptInPayload()
            {
                MessageId = MessageId,
                KioskId = KioskId,
                RequestDate = RequestDate
            };
            foreach (var i in OptInItems)
            {
                result.OptInItems.Add(new OptInItem
                {
                    ItemId = i.ItemId,
                    Item_Type = i.Item_Type,
                    OptInMethodType = i.OptInMethodType,
                    OptInMethodData = ObfuscationHelper.ObfuscateStringData(i.OptInMethodData, 1, 1),
                    CampaignName = i.CampaignName,
                    TemplateName = i.TemplateName
                });
            }

            return result;
        }
    }

    public class KioskOptInResponse : BaseResponse, IReplayableApiCall
    {
        public KioskOptInResponse() : base(200) { }
        public Guid MessageId { get; set; }

        /// <summary>
        /// Replayable exactly when Success is false, so only failed opt-in calls qualify for
        /// replay.
        /// </summary>
        public bool Replayable => !Success;
    }
}
