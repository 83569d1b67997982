/*
 * Holds one hardware job outcome as properties that code in this assembly can set but other code
 * can only read, such as the Lua-table conversion in the kernel functions.
 */
using Brarito.HardwareServices.Proxy.ComponentModel;
using System.Collections.Generic;

namespace Brarito.HardwareServices.Kernel
{
	public class HardwareResult : IHardwareResult
	{
		public int Deck { get; internal set; }

		public int Slot { get; internal set; }

		public string ID { get; internal set; }

		public string Code { get; internal set; }

		public string ItemID { get; internal set; }

		public string Message { get; internal set; }

		public string MetaData { get; internal set; }

		public string Timestamp { get; internal set; }

		public string PreviousItem { get; internal set; }

		public string ReturnTime { get; internal set; }

		public IDictionary<string, object> MessageData { get; internal set; }

		public override string ToString()
		{
			// Prints every property except MessageData as key=value pairs; the text fields other
			// than ID, ReturnTime and Timestamp are wrapped in single quotes.
			return string.Format("deck={0}, slot = {1}, id = {2}, previous_item='{3}', message='{4}', return_time={5}, time_stamp={6}, item_id='{7}', meta_data='{8}', code='{9}' ", Deck, Slot, ID, PreviousItem, Message, ReturnTime, Timestamp, ItemID, MetaData, Code);
		}
	}
}
