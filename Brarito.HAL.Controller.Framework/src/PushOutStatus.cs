namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the physical results of calling VendDisk().
  /// </summary>
  public enum PushOutStatus
  {
    /// <summary>
    /// Represents a hardware failure.
    /// </summary>
    HardwareError,
    /// <summary>
    /// Represents a successful operation with the vend arm, though appropriate
    /// conditions were not detected by VendDisk().
    /// </summary>
    Failure,
    /// <summary>
    /// Represents the success condition of VendDisk(), vends or rents.
    /// </summary>
    Success
  }
}
