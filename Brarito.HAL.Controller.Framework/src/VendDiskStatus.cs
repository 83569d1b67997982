namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different states of the vend arm when VendDisk() is called.
  /// </summary>
  public enum VendDiskStatus
  {
    /// <summary>
    /// Represents a hardware error.
    /// </summary>
    HardwareError,
    /// <summary>
    /// Represent the vend arm not detecting a disc.
    /// </summary>
    DiskNotPresented,
    /// <summary>
    /// Represents the vend arm being obstructed by something while moving.
    /// </summary>
    Obstructed,
    /// <summary>
    /// Represents the vend arm being empty because a vend was successful.
    /// </summary>
    Empty,
    /// <summary>
    /// Represents the vend arm having a disc in it while moving.
    /// </summary>
    DiscInPicker
  }
}
