namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// This is no longer used and is deprecated.
  /// </summary>
  public enum DoorSensorResult
  {
    /// <summary>
    /// Ok is zero, so a default-initialized result reads as Ok.
    /// </summary>
    Ok,
    FrontDoor,
    RearDoor,
    AuxReadError,
    MotionError
  }
}
