/*
 * Common base for kiosk messages that carry a MessageId and a KioskId. Its default Scrub returns
 * only the MessageId text, so a logged message shows nothing else unless a subclass overrides
 * Scrub.
 */
using System;
using DeviceService.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
    public abstract class MessageBase : IMessageBase, IMessageScrub
    {
        public Guid MessageId { get; set; }

        public long KioskId { get; set; }

        protected MessageBase() { }

        public override string ToString()
        {
            return string.Format("{0}", MessageId);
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
