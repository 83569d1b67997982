/*
 * Turns the job stack's RESULT lines into objects, with the item ID wrapped so that the EMPTY and
 * UNKNOWN tokens are told apart from a real barcode.
 */
using System;
using System.Collections.Generic;

namespace Brarito.HAL.Client
{
    /// <summary>
    /// The id of an item as a program reported it: a barcode, or the EMPTY / UNKNOWN tokens.
    /// </summary>
    public class ItemIdentity
    {
        public ItemIdentity(string rawResult)
        {
            RawResult = rawResult;
        }

        public string RawResult { get; private set; }
        /// <summary>
        /// The raw text unless it is one of the two tokens. The match is exact and case-sensitive,
        /// so "EMPTY" gives null but "empty" is returned as a barcode.
        /// </summary>
        public string Barcode { get { return IsEmpty() || IsUnknown() ? null : RawResult; } }
        public string Metadata { get; set; }

        public bool IsEmpty()
        {
            return RawResult == "EMPTY";
        }

        public bool IsUnknown()
        {
            return RawResult == "UNKNOWN";
        }
    }

    /// <summary>
    /// One RESULT line of a job's stack: RESULT|code|deck|slot|item id|message|time stamp.
    /// </summary>
    public class ProgramResult
    {
        public const string Prefix = "RESULT";

        /// <summary>
        /// Each object gets a fresh Guid; it is not read from the line.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();
        public string Code { get; set; }
        public int Deck { get; set; }
        public int Slot { get; set; }
        public ItemIdentity ItemID { get; set; }
        public ItemIdentity PreviousItem { get; set; }
        public string Message { get; set; }
        public IDictionary<string, object> MessageData { get; set; }
        public DateTime? ReturnTime { get; set; }
        public DateTime TimeStamp { get; set; }

        public static ProgramResult Parse(string line)
        {
            // Fields by index: 0 prefix, 1 code, 2 deck, 3 slot, 4 item ID, 5 message, 6 time
            // stamp. The line needs at least seven fields.
            string[] fields = line.Split('|');
            int deck, slot;
            DateTime time;
            // A deck, slot or time that does not parse stays at its default: 0 for deck and slot,
            // DateTime.MinValue for the time.
            int.TryParse(fields[2], out deck);
            int.TryParse(fields[3], out slot);
            DateTime.TryParse(fields[6], out time);
            // An empty item field gives a null ItemID. PreviousItem, MessageData and ReturnTime
            // are not set here.
            return new ProgramResult
            {
                Code = fields[1],
                Deck = deck,
                Slot = slot,
                ItemID = fields[4].Length == 0 ? null : new ItemIdentity(fields[4]),
                Message = fields[5],
                TimeStamp = time
            };
        }
    }
}
