/*
 * Two comparers for sorting DeckData: DeckSlotSorter orders by Slot only and ignores Deck, while
 * DeckInfoSorter orders by Deck first and then by Slot.
 */
using System.Collections.Generic;

namespace Brarito.HAL.Controller.Framework
{
    class DeckSlotSorter : IComparer<DeckData>
    {
        #region IComparer<DeckData> Members

        public int Compare(DeckData x, DeckData y)
        {
            return (x.Slot > y.Slot) ? 1 : (x.Slot == y.Slot) ? 0 : -1;
        }

        #endregion
    }

    class DeckInfoSorter : IComparer<DeckData>
    {
        private int CompareSlot(int s1, int s2)
        {
            if (s1 == s2)
            {
                return 0;
            }

            return (s1 <= s2)
                       ? -1
                       : 1;
        }

        public int Compare(DeckData x, DeckData y)
        {
            // Deck decides unless equal, e.g. (deck 1, slot 9) sorts before (deck 2, slot 1),
            // while (2, 3) sorts before (2, 7).
            return (x.Deck == y.Deck)
                       ? CompareSlot(x.Slot, y.Slot)
                       : ((x.Deck >= y.Deck)
                              ? 1
                              : -1);
        }
    }
}
