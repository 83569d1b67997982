/*
 * Holds one hardware job result: the deck and slot it concerns, its id, code, item id, message,
 * metadata, timing, previous item and message data. Values can be set only within the assembly.
 */
#region Using Directives

using System.Collections.Generic;
using Brarito.HardwareServices.Proxy.ComponentModel;

#endregion

namespace Brarito.HardwareServices.Proxy
{
	internal class HardwareResult : IHardwareResult
	{
		#region Implementation of IHardwareResult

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

		#endregion

		/// <summary>
		/// Includes every field except MessageData; null and empty strings both render as empty
		/// quotes.
		/// </summary>
		public override string ToString()
		{
			return
				$"deck={Deck}, slot = {Slot}, id = {ID}, previous_item='{PreviousItem}', message='{Message}', return_time={ReturnTime}, time_stamp={Timestamp}, item_id='{ItemID}', meta_data='{MetaData}', code='{Code}' ";
		}
	}
}
