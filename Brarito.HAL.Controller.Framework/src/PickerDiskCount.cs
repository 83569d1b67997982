namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different cases for a hardware operation that also tries to 
  /// determine the stock of a slot or the picker.
  /// </summary>
  public enum PickerDiskCount
  {
    /// <summary>
    /// Represents an error condition on the power board or some other hardware error.
    /// </summary>
    HardwareError,
    /// <summary>
    /// Represents an empty condition where no media was detected.
    /// </summary>
    Empty,
    /// <summary>
    /// Represents one disk is present (this is valid for the picker).
    /// </summary>
    OneDisk,
    /// <summary>
    /// Represents more than one disk present (this is valid for the picker).
    /// </summary>
    MulitpleDisk
  }
}
