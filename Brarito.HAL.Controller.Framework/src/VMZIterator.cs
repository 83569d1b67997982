using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// This type serves as an iterator over the VMZ. Like a VMZSearchResult, it is meant
  /// as a minimal usage object. Each instance has its own pointer to the VMZ so in effect
  /// the object is itself thread safe, so long as you use a unique instance.
  /// </summary>
  public struct VMZIterator
  {
    /// <summary>
    /// Flags indicating what the location pointed to by the iterator
    /// contains.
    /// </summary>
    public MerchFlags Flags { get { return VMZ.Instance.LocationAt( Index ).Flags; } }

    /// <summary>
    /// Returns the location pointed to by this iterator.
    /// </summary>
    public Location Location { get { return VMZ.Instance.LocationAt( Index ); } }

    /// <summary>
    /// Returns the string version of the location this iterator points to.
    /// </summary>
    public override string ToString()
    {
      // Returns NONE when LocationAt gives null for the current index.
      Location l = VMZ.Instance.LocationAt( Index );
      if ( l != null )
        return string.Format( "Deck = {0} Slot = {1} Flags = {2}", l.Deck, l.Slot, l.Flags );
      return "NONE";
    }

    /// <summary>
    /// This function will reset the flags of the location pointed to
    /// by this iterator.
    /// </summary>
    /// <remarks>
    /// It may be the case that the deck of this location is gone. This function is weak as it
    /// cannot touch the DEM due to a layering violation. The meaning and usage of this function
    /// is not strong for this reason, and may well be removed.
    /// </remarks>
    public void ResetLocation()
    {
      var l = VMZ.Instance.LocationAt( Index );
      var deck = DecksManager.Instance.GetDeck( l.Deck );
      // A missing deck is logged and skipped, and the slot's flags stay as they were.
      if ( null == deck )
      {
        LogHelper.Instance.Log( "The deck {0} is invalid.", l.Deck );
        return;
      }
      deck.ResetLocation( l.Slot );
    }

    /// <summary>
    /// Resets the iterator to the first element in the VMZ (index zero).
    /// </summary>
    public void ResetToFirst()
    {
      // A new struct already has Index 0, so this matters only after moving or after an unmatched
      // ResetTo.
      Index = 0;
    }

    /// <summary>
    /// Resets the iterator to point to the same location a search result does.
    /// </summary>
    public void ResetTo( ref VMZSearchResult result )
    {
      // A not-found result carries -1, which makes this iterator invalid too.
      Index = result.Index;
    }

    /// <summary>
    /// Resets the iterator to point to the given location. Note that if the
    /// location is not matched against the VMZ, the index will be -1.
    /// </summary>
    /// <param name="start">The location to locate. This must be a valid rover #s location.</param>
    public void ResetTo( Location start )
    {
      // An unmatched location gives -1, and after that both Up and Down always return false.
      Index = VMZ.Instance.FindIndex( start );
    }

    /// <summary>
    /// Advances the iterator forward by one. This function returns whether or not
    /// it succeeded after the advance.
    /// </summary>
    /// <returns>True if the next Location exists in the VMZ.</returns>
    /// <remarks>An invalid Iterator (index == -1) won't advance <b>ever</b>, thus
    /// the LastIndex test below and with a non-existent iterator always returns
    /// false.</remarks>
    public bool Up()
    {
      // Without the -1 test, an invalid iterator would step to index 0 and quietly point at the
      // first location.
      if ( Index == -1 || Index == VMZ.Instance.LastIndex )
        return false;
      // Index never passes LastIndex, because the test above stops it there.
      ++Index;
      return true;
    }

    /// <summary>
    /// Advances the iterator backward by one. This function returns whether or not
    /// it succeeded after the advance.
    /// </summary>
    /// <returns>True if the previous Location exists in the VMZ.</returns>
    /// <remarks>An invalid Iterator (index == -1) won't retreat <b>ever</b>, thus
    /// the 0-check below and with a non-existent iterator always returns
    /// false.</remarks>
    public bool Down()
    {
      // One test covers both the first element (0) and an invalid iterator (-1).
      if ( Index <= 0 )
        return false;
      --Index;
      return true;
    }

    /// <summary>
    /// Returns whether or not the iterator is in fact empty (VMZ flags == MerchFlags.None).
    /// </summary>
    public bool IsEmpty { get { return VMZ.Instance.LocationAt( Index ).IsEmpty; } }
    
    /// <summary>
    /// Returns whether or not the iterator is stuck -- it cannot be vended because the VMZ
    /// knows it is jammed. NOT VMZ flags == MerchFlags.None -- this is not a valid approximation
    /// of <see cref="IsEmpty"/>.
    /// </summary>
    public bool IsStuck { get { return VMZ.Instance.LocationAt( Index ).IsStuck; } }

    /// <summary>
    /// Returns whether or not the iterator points to a location that is programmed as thin media.
    /// </summary>
    public bool IsThinType { get { return VMZ.Instance.IsThinType( Flags ); } }

    /// <summary>
    /// The index this iterator points to.
    /// </summary>
    internal int Index { get; private set; }
  }
}
