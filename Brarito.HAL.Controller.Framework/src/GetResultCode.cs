namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the various codes a get result can be.
  /// </summary>
  internal enum GetResultCode
  {
    /// <summary>
    /// Represents a successful retrieval of media.
    /// </summary>
    Success,
    /// <summary>
    /// Represents the picker already having a disc in it so it cannot pick up 
    /// anymore. This shouldn't normally happen.
    /// </summary>
    PickerFull,
    /// <summary>
    /// Represents the slot the controller attempted to retrieve a disk from being
    /// empty (no sensor present).
    /// </summary>
    SlotEmpty,
    /// <summary>
    /// Represents polling into an invalid deck/slot combination.
    /// </summary>
    LocationOutOfRange,
    /// <summary>
    /// Represents the case that an item is stuck.
    /// </summary>
    ItemStuck,
    /// <summary>
    /// Represents the case when the picker is reporting it so up is should be because media is in the way (thus obstructed).
    /// </summary>
    PickerObstructed
  }
}
