using System;
using Brarito.HAL.Core;
namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Pairs a deck and slot with an index. Converting to Location returns the stored location.
  /// </summary>
  internal class ESPNode
  {
    // From ESPNode to Location.
    public static implicit operator Location(ESPNode node)
    { return node.m_location; }

    // Access to the Deck, Slot, and Index information.
    public int Deck { get { return m_location.Deck; } }
    public int Slot { get { return m_location.Slot; } }
    public int Index { get { return m_index; } }

    internal ESPNode(int deck, int slot, int idx)
    { m_location = new Location(deck, slot); m_index = idx; }

    private Location m_location;
    /// <summary>
    /// Every constructor call replaces the -1 with the index it is given.
    /// </summary>
    private int m_index = -1;
  }
}
