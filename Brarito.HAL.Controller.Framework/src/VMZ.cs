/*
 * Flattens the zone's XML into one ordered list of deck and slot locations and answers index
 * lookups against that list. Load must run before any lookup. Each call to Load rebuilds the list,
 * so indexes taken from an earlier load no longer hold. The single shared instance comes from
 * Singleton, so every caller sees the same list.
 */
using System.Collections.Generic;
using System.Xml;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// The vertical merchandising zone: an ordered run of locations, given in the configuration
    /// as deck and slot ranges, walked from the first (index 0) up to LastIndex.
    /// </summary>
    public class VMZ
    {
        private readonly List<Location> m_locations = new List<Location>();

        public static VMZ Instance
        {
            get { return Singleton<VMZ>.Instance; }
        }

        public void Load(XmlNode zone)
        {
            // Clearing first means a reload replaces the earlier zone instead of adding to it.
            m_locations.Clear();
            foreach (XmlNode node in zone.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                SpecialLocation range = SpecialLocation.FromXmlNode(node);
                // The slot range is inclusive at both ends: Start 3 and End 5 add slots 3, 4 and
                // 5, while an End below Start adds nothing.
                for (int slot = range.Slots.Start; slot <= range.Slots.End; slot++)
                    m_locations.Add(new Location(range.Deck.Value, slot));
            }
        }

        public int LastIndex
        {
            // An empty zone gives -1, so a loop from 0 to LastIndex runs no times.
            get { return m_locations.Count - 1; }
        }

        public Location LocationAt(int index)
        {
            // An out-of-range index returns null instead of throwing.
            return index >= 0 && index < m_locations.Count ? m_locations[index] : null;
        }

        public int FindIndex(Location location)
        {
            // List.IndexOf compares with Location's Equals and returns -1 when the location is
            // absent.
            return m_locations.IndexOf(location);
        }

        public bool LocIsInVMZ(Location location)
        {
            return FindIndex(location) != -1;
        }

        public bool IsThinType(MerchFlags flags)
        {
            // This compares the whole value, so anything other than exactly Thin returns false,
            // including Thin combined with another flag.
            return MerchFlags.Thin == flags;
        }
    }
}
