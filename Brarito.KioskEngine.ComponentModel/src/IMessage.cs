/*
 * A queued message with an id, type, priority, creation time and replaceable byte payload.
 */
using System;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface IMessage
    {
        int ID { get; }
        string Type { get; }
        byte[] Data { get; set; }
        byte Priority { get; }
        DateTime CreatedOn { get; }
    }
}
