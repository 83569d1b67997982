namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// This is no longer used and is deprecated.
  /// </summary>
  public enum DoorSensorQueryMode
  {
    /// <summary>
    /// None is zero and is the default value of this enum.
    /// </summary>
    None,
    Aux,
    AuxFrontOnly
  }
}
