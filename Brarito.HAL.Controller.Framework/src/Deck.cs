/*
 * One storage deck. FromXml reads its number, slot count, QLM flag, offsets, slot width and
 * sell-through slots from a configuration node. Every per-slot query and update loads the deck's
 * slot records from InventoryManager and finds the record by slot number. Updates change that
 * record and hand it back to UpdateSlot, returning its result, or return false when the slot has
 * no record.
 */
using System.Collections.Generic;
using System.Xml;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// One deck of the storage: its geometry comes from the configuration, its slot contents
    /// from the inventory store.
    /// </summary>
    public class Deck
    {
        /// <summary>
        /// Slot numbers from the SellThruSlots attribute, filled only by FromXml.
        /// </summary>
        private List<int> m_sellThruSlots = new List<int>();

        public int Number { get; private set; }

        public int NumberOfSlots { get; private set; }

        public bool IsQlmDeck { get; private set; }

        public int YOffset { get; private set; }

        /// <summary>
        /// The X offset and slot width are used only by GetSlotOffset.
        /// </summary>
        private int XOffset { get; set; }

        private int SlotWidth { get; set; }

        internal static Deck FromXml(XmlNode node)
        {
            // A missing attribute gives 0, or false for IsQlm.
            Deck deck = new Deck
            {
                Number = node.GetAttributeValue<int>("Number", 0),
                NumberOfSlots = node.GetAttributeValue<int>("NumberOfSlots", 0),
                IsQlmDeck = node.GetAttributeValue<bool>("IsQlm", false),
                YOffset = node.GetAttributeValue<int>("YOffset", 0),
                XOffset = node.GetAttributeValue<int>("XOffset", 0),
                SlotWidth = node.GetAttributeValue<int>("SlotWidth", 0)
            };
            // A comma list such as "3,7,,12" gives 3, 7 and 12, because empty pieces are dropped;
            // a missing attribute gives an empty list, and a non-numeric entry makes int.Parse
            // throw.
            foreach (string slot in node.GetAttributeValue<string>("SellThruSlots", string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                deck.m_sellThruSlots.Add(int.Parse(slot));
            return deck;
        }

        public int GetSlotOffset(int slot)
        {
            // Slots count from 1. With XOffset 100 and SlotWidth 50, slot 1 is at 100 and slot 3
            // is at 100 + 2 * 50 = 200.
            return XOffset + (slot - 1) * SlotWidth;
        }

        public bool IsSlotSellThru(int slot)
        {
            return m_sellThruSlots.Contains(slot);
        }

        /// <summary>
        /// When the slot has no record, these queries return null, MerchFlags.None, 0 or false.
        /// </summary>
        public string GetIdForSlot(int slot)
        {
            DeckData data = Find(slot);
            return data == null ? null : data.ID;
        }

        public MerchFlags GetMerchFlags(int slot)
        {
            DeckData data = Find(slot);
            return data == null ? MerchFlags.None : data.MerchFlags;
        }

        public int GetEmptyStuckCount(int slot)
        {
            DeckData data = Find(slot);
            return data == null ? 0 : data.EmptyStuckCount;
        }

        public bool IsExcluded(int slot)
        {
            DeckData data = Find(slot);
            return data != null && data.Excluded;
        }

        public bool UpdateMerchFlag(MerchFlags flags, int slot)
        {
            DeckData data = Find(slot);
            if (data == null)
                return false;
            data.MerchFlags = flags;
            return InventoryManager.Instance.UpdateSlot(data);
        }

        /// <summary>
        /// Clears only the merch flags; the ID, the empty-stuck count and the exclusion are kept.
        /// </summary>
        public bool ResetLocation(int slot)
        {
            return UpdateMerchFlag(MerchFlags.None, slot);
        }

        public bool UpdateEmptyStuck(int slot)
        {
            DeckData data = Find(slot);
            if (data == null)
                return false;
            // Adds one to the count that LogProblemLocations compares with its threshold.
            data.EmptyStuckCount++;
            return InventoryManager.Instance.UpdateSlot(data);
        }

        public bool ResetEmptyStuckCount(int slot)
        {
            DeckData data = Find(slot);
            if (data == null)
                return false;
            data.EmptyStuckCount = 0;
            return InventoryManager.Instance.UpdateSlot(data);
        }

        public bool ExcludeSlot(int slot, bool exclude)
        {
            DeckData data = Find(slot);
            if (data == null)
                return false;
            data.Excluded = exclude;
            return InventoryManager.Instance.UpdateSlot(data);
        }

        public bool MarkInventory(string id)
        {
            return InventoryManager.Instance.UpdateDeckInventory(this, id);
        }

        /// <summary>
        /// Each access calls LoadDeck again, so every lookup works on a fresh list; a change is
        /// kept only by passing the record to UpdateSlot.
        /// </summary>
        internal List<DeckData> Slots
        {
            get { return InventoryManager.Instance.LoadDeck(Number); }
        }

        private DeckData Find(int slot)
        {
            // The first record with the slot number, or null.
            return Slots.Find(each => each.Slot == slot);
        }
    }
}
