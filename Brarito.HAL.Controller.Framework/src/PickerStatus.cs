namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the status of the picker after some sort of operation.
  /// </summary>
  public enum PickerStatus
  {
    /// <summary>
    /// Represents a hardware error in moving the picker arm, or taking a picture.
    /// </summary>
    HardwareError = 0,
    /// <summary>
    /// Represents that the picker arm may be obstructed by a disk in the slot.
    /// </summary>
    Obstructed = 1,
    /// <summary>
    /// Represents that nothing is in the picker, either because it is empty or
    /// because the arm is in the rent position.
    /// </summary>
    Empty = 2,
    /// <summary>
    /// Represents that the picker has one disk in it.
    /// </summary>
    DiscInPicker = 3
  }
}
