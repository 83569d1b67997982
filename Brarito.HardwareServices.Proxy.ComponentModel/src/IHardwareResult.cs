/*
 * One result a job reports: the deck and slot are numbers, the rest are strings, and MessageData
 * holds further values by name.
 */
namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    public interface IHardwareResult
    {
        int Deck { get; }
        int Slot { get; }
        string ID { get; }
        string Code { get; }
        string ItemID { get; }
        string Message { get; }
        string MetaData { get; }
        string Timestamp { get; }
        string PreviousItem { get; }
        string ReturnTime { get; }
        System.Collections.Generic.IDictionary<string, object> MessageData { get; }
    }
}
