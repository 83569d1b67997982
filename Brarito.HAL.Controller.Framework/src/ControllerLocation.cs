/*
 * Holds a deck and slot pair that starts unset, becomes usable once both are assigned, and can be
 * cleared again with Invalidate. The internal properties look up the stored deck through
 * DecksManager.
 */
namespace Brarito.HAL.Controller.Framework
{
    public sealed class ControllerLocation
    {
        private int? m_deck = null;
        private int? m_slot = null;

        public int Deck
        {
            get 
            { 
                // Reading Deck or Slot while unset throws InvalidOperationException from
                // Nullable.Value, so callers check IsValid first.
                return m_deck.Value;
            }    
            set 
            { 
                m_deck = value;
            }
        }

        public int Slot
        {
            get 
            { 
                return m_slot.Value;
            }
            internal set 
            { 
                m_slot = value; 
            }
        }

        public bool IsValid
        {
            get
            {
                return m_deck.HasValue && m_slot.HasValue;
            }
        }

        public void Invalidate()
        {
            m_deck = null;
            m_slot = null;
        }

        /* Internal Only */
        /// <summary>
        /// Checks to see if the deck is a QLM deck.
        /// </summary>
        internal bool IsQlmDeck
        {
            get
            {
                // Both internal checks return false for an unset location instead of throwing, so
                // they can be read without checking IsValid.
                if (!IsValid)
                {
                    return false;
                }
                Deck deck = DecksManager.Instance.GetDeck(m_deck.Value);
                return deck.IsQlmDeck;
            }
        }

        /// <summary>
        /// Checks to see if the slot is a sell-thru slot.
        /// </summary>
        internal bool IsWideSlot
        {
            get
            {
                if (!IsValid)
                {
                    return false;
                }
                return DecksManager.Instance.GetDeck(m_deck.Value).IsSlotSellThru( ( int )m_slot );
            }
        }
    }
}
