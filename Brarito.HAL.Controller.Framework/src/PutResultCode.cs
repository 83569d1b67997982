namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Enumerates the different possible results that can occur with
  /// a disk put operation.
  /// </summary>
  internal enum PutResultCode
  {
    /// <summary>
    /// Represents a succesful insertion of a disk in the deck.
    /// </summary>
    Success,
    /// <summary>
    /// Represents a condition where the picker has no media.
    /// </summary>
    PickerEmpty,
    /// <summary>
    /// Represents a condition where the destination is occupied.
    /// </summary>
    SlotInUse,
    /// <summary>
    /// Represents a request to put in a location outside the boundaries
    /// of the expected row / slot combination.
    /// </summary>
    LocationOutOfRange,
    /// <summary>
    /// Represents a case where something is blocking the picker from
    /// commencing its movement.
    /// </summary>
    PickerObstructed
  }
}
