/*
 * A list that hands out its items in turn, going back to the first after the last.
 */
using System.Collections.Generic;

namespace Brarito.HAL.Core
{
    public class CircularList<T> : List<T>
    {
        private int m_next;

        public T Next()
        {
            // The wrap check happens on each call, so removing items restarts the walk at 0; an
            // empty list still throws from the indexer.
            if (m_next >= Count)
                m_next = 0;
            return this[m_next++];
        }

        public new void Clear()
        {
            base.Clear();
            // Hides List.Clear, so a Clear called through a List<T> reference does not reset
            // m_next.
            m_next = 0;
        }
    }
}
