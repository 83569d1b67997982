namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// This enum represents different states of a Getting physical media.
  /// These cases relate to the media being improperly seated.
  /// </summary> 
  public enum PickerEdgeCheckResult
  {
    /// <summary>
    /// Requested disk is not in the slot
    /// </summary>
    Clear = 1,

    /// <summary>
    /// Requested disk may be out of slot but placement can be correct
    /// </summary>
    JustOutOfSlot,

    /// <summary>
    /// Indicates that the disc overhangs the slot
    /// </summary>
    OverhangEnds,

    /// <summary>
    /// Indicates that the disc overhangs the slot on the left
    /// </summary>
    OverhangLeft,

    /// <summary>
    /// Indicates that the disc overhangs the slot on the right
    /// </summary>
    OverhangRight
  }
}
