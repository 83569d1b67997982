using System;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// The search result object is used to pass search context around. It has 
  /// an index which is the USV for VMZ and then some alias methods.
  /// </summary>
  public struct VMZSearchResult
  {
    /// <summary>
    /// Removes the found index.
    /// </summary>
    public void Clear() { Index = -1; }

    /// <summary>
    /// Returns the string representation of this search result.
    /// </summary>
    public override string ToString()
    {
      // Found only means Index is not -1. A new struct has Index 0 and counts as found until Clear
      // is called.
      if ( !Found )
        return "None";
      // Deck, Slot and Location each read the VMZ again, so all three reflect it at the time of
      // this call.
      return string.Format( "Deck = {0} Slot = {1} Flags = {2}", Deck, Slot, Location.Flags );
    }

    /// <summary>
    /// True if the search result has a valid index. This is the opposite value
    /// of Location == null.
    /// </summary>
    public bool Found { get { return ( -1 != Index ); } }

    /// <summary>
    /// Returns the location object this search result points to.
    /// </summary>
    public Location Location { get { return Found ? VMZ.Instance.LocationAt( Index ) : null; } }

    /// <summary>
    /// Gets the deck of this search result, or -1 if invalid.
    /// </summary>
    public int Deck { get { return Found ? Location.Deck : -1; } }

    /// <summary>
    /// Gets the slot of this search result, or -1 if invalid.
    /// </summary>
    public int Slot { get { return Found ? Location.Slot : -1; } }

    /// <summary>
    /// Gets the index representing this search result if it was a successful
    /// search.
    /// </summary>
    internal int Index { get; set; }
  }
}
