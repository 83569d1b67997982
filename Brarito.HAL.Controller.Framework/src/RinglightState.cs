namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the active state of the ringlight. The ringlight is normally used
  /// for the media check operation.
  /// </summary>
  public enum RinglightState
  {
    /// <summary>
    /// Indicates that the ringlight state has not been set (that it is not part of the machine).
    /// </summary>
    None = 0,
    /// <summary>
    /// Indicates the ringlight state is on.
    /// </summary>
    On = 1,
    /// <summary>
    /// Indicates the ringlight state is off.
    /// </summary>
    Off = 2
  }
}
