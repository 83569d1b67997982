/*
 * Looks up special locations in a list that the private constructor fills with the DumpBin
 * instance alone; nothing else in the class adds to it. Lookups go by name, by deck and slot
 * range, or by the DumpBin name, and each returns the first match in list order or null.
 * ExcludeSlot asks every entry whether a deck slot is excluded and stops at the first yes.
 */
using Brarito.HAL.Core;
using System;
using System.Collections.Generic;

namespace Brarito.HAL.Controller.Framework
{
    public class SpecialLocationLocatorService
    {
        public static SpecialLocationLocatorService Instance { get { return Brarito.HAL.Core.Singleton<SpecialLocationLocatorService>.Instance; } }

        /// <summary>
        /// Filled once by the constructor; the public lookups only read it.
        /// </summary>
        private List<SpecialLocation> m_locations;

        /// <summary>
        /// Compares ignoring case under the current culture. The name must not be null, because
        /// Equals is called on it.
        /// </summary>
        public SpecialLocation FindByName(string name)
        {
            foreach (SpecialLocation specialLocation in m_locations)
            {
                if (name.Equals(specialLocation.Name, StringComparison.CurrentCultureIgnoreCase))
                    return specialLocation;
            }
            return null;
        }

        /// <summary>
        /// Entries without a deck are skipped. The slot range is inclusive at both ends: with Slots
        /// 3 to 5 on the target's deck, slots 3, 4 and 5 match and 6 does not.
        /// </summary>
        public SpecialLocation FindByLocation(Location target)
        {
            foreach (SpecialLocation specialLocation in m_locations)
            {
                if (specialLocation.Deck.HasValue && specialLocation.Deck.Value == target.Deck)
                {
                    if (target.Slot >= specialLocation.Slots.Start && target.Slot <= specialLocation.Slots.End)
                        return specialLocation;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike FindByName, this match is case-sensitive. An entry named DumpBin that is not a
        /// DumpBin object yields null from the cast.
        /// </summary>
        public DumpBin FindDumpBin()
        {
            foreach (SpecialLocation specialLocation in m_locations)
            {
                if (specialLocation.Name.Equals("DumpBin"))
                {
                    return specialLocation as DumpBin;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true as soon as any entry excludes the slot through ExcludeFromESP; with no
        /// exclusion the answer is false.
        /// </summary>
        internal bool ExcludeSlot(Deck deck, int slot)
        {
            foreach (SpecialLocation specialLocation in m_locations)
            {
                if (specialLocation.ExcludeFromESP(deck, slot))
                    return true;
            }

            return false;
        }

        // Given an offset compared to the current axis, try to find a SpecialLocation
        // that matches the offset...

        private bool FindByOffset(Axis axis, int? xOffset, int? yOffset)
        {
            foreach (SpecialLocation specialLocation in m_locations)
            {
                if (specialLocation.Deck.HasValue)
                {
                    Deck d = DecksManager.Instance.GetDeck(specialLocation.Deck.Value);
                    int startSlotOffset = d.GetSlotOffset(specialLocation.Slots.Start);
                    int endSlotOffset = d.GetSlotOffset(specialLocation.Slots.End);
                    // 1. Check if X is between the start/end offsets -- X ONLY
                    if (xOffset.Value >= startSlotOffset && xOffset.Value <= endSlotOffset)
                    {
                        return false;
                    }
                    else if (Axis.XY == axis)
                    {
                        // 2. Check if X is between the start/end offsets -- XY ONLY
                        if (xOffset.Value >= startSlotOffset && xOffset.Value <= endSlotOffset)
                            return false;
                        else if (yOffset.Value <= d.YOffset)
                            return false;
                    }
                    else if (Axis.X == axis)
                    {
                        // 3. Check only the X axis against the start/end offsets -- X Axis ONLY
                        if (xOffset.Value >= startSlotOffset && xOffset.Value <= endSlotOffset)
                            return false;
                    }
                    else if (Axis.Y == axis)
                    {
                        // 4. Check only the Y axis against the start/end offsets -- Y Axis ONLY
                        if (xOffset.Value <= d.YOffset)
                            return false;
                    }
                }
                else if (Axis.XY == axis && yOffset != null && yOffset.Value <= specialLocation.Offset)
                {
                    LogHelper.Instance.Log(String.Format("MoveAbsolueLocation: move to {0} on axis {1} failed.", yOffset.Value.ToString(), axis.ToString()), LogEntryType.Normal);
                    return false;
                }
                else if (Axis.Y == axis && xOffset != null && xOffset.Value <= specialLocation.Offset)
                {
                    LogHelper.Instance.Log(String.Format("MoveAbsolueLocation: move to {0} on axis {1} failed.", xOffset.Value.ToString(), axis.ToString()), LogEntryType.Normal);
                    return false;
                }
            }
            return true;
        }

        #region Construction

        /// <summary>
        /// DumpBin.Instance is fetched here, when this service is first created through Instance.
        /// </summary>
        private SpecialLocationLocatorService()
        {
            m_locations = new List<SpecialLocation>();

            m_locations.Add(DumpBin.Instance);
        }

        #endregion
    }
}
