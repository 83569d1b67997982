using System;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// What every message from the kiosk to the client services carries.
    /// </summary>
    public interface IMessageBase
    {
        Guid MessageId { get; set; }
        long KioskId { get; set; }
    }
}
