/*
 * Base for kiosk messages carrying a message id and kiosk id. By default Scrub returns only those
 * two ids via ToString, and ScrubData does nothing. Subclasses call base.ScrubData and then add
 * their own masking.
 */
using System;
using KioskClientService.API.App;
using KioskClientService.API.Services.Logging;
using Serilog;

namespace KioskClientService.API.Services.Transaction
{
    public abstract class MessageBase : IMessageScrub
    {
        public Guid MessageId { get; set; }
        public long KioskId { get; set; }

        protected MessageBase()
        {
        }

        public override string ToString()
        {
            return $"{nameof(MessageId)}: {MessageId}, {nameof(KioskId)}: {KioskId}";
        }

        public virtual object Scrub()
        {
            return ToString();
        }

        public virtual void ScrubData()
        {
          
        }
    }
}
