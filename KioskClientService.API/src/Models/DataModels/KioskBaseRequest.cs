/*
 * Common base for kiosk data requests, giving each a message id, a kiosk id, an optional
 * SendToTable flag and an abstract Scrub.
 */
using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    public abstract class KioskBaseRequest : BaseRequest, IMessageScrub
    {
        public abstract object Scrub();

        public Guid MessageId { get; set; }

        public long KioskId { get; set; }

        public bool? SendToTable { get; set; }
    }
}
