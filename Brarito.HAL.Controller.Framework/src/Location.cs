/*
 * Identifies one slot by deck and slot number; every status property looks the deck up again
 * through DecksManager on each access and asks it about this slot, so results follow the deck's
 * current state.
 */
using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
	public class Location
	{
		#region Data

		private int m_deck;
		private int m_slot;
		private string m_stringRep;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the Deck Number for this location object.
		/// </summary>
		public int Deck { get { return m_deck; } }

		/// <summary>
		/// Gets the Slot number for this location object.
		/// </summary>
		public int Slot { get { return m_slot; } }

		/// <summary>
		/// Gets the matrix name for this cell.
		/// </summary>
		public string Matrix
		{
			get { return _Deck.GetIdForSlot(m_slot); }
		}

		public bool IsEmpty
		{
			get { return _Deck.GetIdForSlot(m_slot) == "EMPTY"; }
		}

		public bool IsUnknown
		{
			get { return _Deck.GetIdForSlot(m_slot) == "UNKNOWN";  }
		}

		/// <summary>
		/// Gets the merchandising flags for this slot cell.
		/// </summary>
		public MerchFlags Flags
		{
			get { return _Deck.GetMerchFlags(m_slot); }
		}

		public bool IsStuck
		{
			get { return _Deck.GetEmptyStuckCount(m_slot) > 0; }
		}

		public bool IsInVMZ
		{
			get
			{
				// VMZ membership is checked only when the merchandizing mode is VMZ_Gen2; any
				// other mode answers false.
				if ( MerchandizingMode.VMZ_Gen2 != ControllerConfiguration.Instance.MerchandizingMode )
					return false;
				return VMZ.Instance.LocIsInVMZ( this );
			}
		}

		public bool IsWide
		{
			get { return _Deck.IsSlotSellThru(m_slot); }
		}

		public bool IsExcluded
		{
			get { return _Deck.IsExcluded(m_slot); }
		}

    private Deck _Deck { get { return DecksManager.Instance.GetDeck(m_deck); } }

		#endregion

		#region Construction

		public Location(int deck, int slot)
		{
			m_deck = deck;
			m_slot = slot;
		}
		#endregion

		#region Interface methods
		/// <summary>
		/// Equal only for the exact same type with matching deck and slot; the cached string plays
		/// no part.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null
				|| obj.GetType() != GetType())
				return false;

			var o = (Location)obj;
			return (o.Deck == Deck) && (o.Slot == Slot);
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(m_stringRep))
			{
				return m_stringRep;
			}

			// Built on first call and cached; deck and slot never change after construction, so
			// the cache stays valid.
			return m_stringRep = string.Format("Deck = {0} Slot = {1}", Deck, Slot);
		}

		public override int GetHashCode()
		{
			// Deck 2, slot 5 gives 207; different pairs can collide, such as deck 0 slot 101 and
			// deck 1 slot 0, which Equals still tells apart.
			return (101 * m_deck)+m_slot;
		}
		#endregion

		#region Flags

		public void ChangeMerchFlags(MerchFlags flags)
		{
			_Deck.UpdateMerchFlag(flags, m_slot);
		}
		#endregion

		#region EmptyStuck

		public bool IncrementEmptyStuck()
		{
			return _Deck.UpdateEmptyStuck(m_slot);
		}

		public bool ResetEmptyStuck()
		{
			return _Deck.ResetEmptyStuckCount(m_slot);
		}
		#endregion
	}
}
