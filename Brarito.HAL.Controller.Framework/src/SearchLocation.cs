using System;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Contains a search request for a location.
  /// </summary>
  [Serializable]
  public struct SearchLocation
  {
    /// <summary>
    /// Gets or sets the Deck number.
    /// </summary>
    public int Deck { get; private set; }

    /// <summary>
    /// Gets or sets the slot.
    /// </summary>
    public int Slot { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public SearchLocation(int deck, int slot) : this()
    {
      // The parameterless this() call is needed before a struct with auto-properties can assign
      // them.
      Deck = deck;
      Slot = slot;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public SearchLocation(Location location) : this()
    {
      Deck = location.Deck;
      Slot = location.Slot;
    }
  }
}
