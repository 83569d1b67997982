/*
 * A queue message record with settable properties and no logic; QueueService builds these, stores
 * them and serializes them to its file.
 */
using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    public class Message : IMessage
    {
        public int ID { get; set; }
        public string Type { get; set; }
        public byte[] Data { get; set; }
        public byte Priority { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
