namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the error states of a device grouping.
  /// </summary>
  internal enum DeviceErrorState
  {
    /// <summary>
    /// Ok is zero, so an unset error state reads as Ok.
    /// </summary>
    Ok,
    WriteTimeout,
    PortUnavailable,
    ReadTimeout,
    CommunicationError
  }
}
