namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the different axes in the kiosk. Most commands
  /// only use the X axis or XY axis.
  /// </summary>
  public enum Axis
  {
    /// <summary>
    /// Represents the horizontal X axis.
    /// </summary>
    X,
    /// <summary>
    /// Represents the vertical Y axis.
    /// </summary>
    Y,
    /// <summary>
    /// Represents both the X and Y axes.
    /// </summary>
    XY
  }
}
