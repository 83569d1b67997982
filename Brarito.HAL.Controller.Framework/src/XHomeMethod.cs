namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines ways of doing a movement of the x axis.
  /// </summary>
  public enum XHomeMethod
  {
    /// <summary>
    /// Encoder indicates that the home is calculated using the encoder.
    /// </summary>
    Encoder = 0,
    /// <summary>
    /// LimitSwitch indicates that the home is calculated by moving to the limit switch.
    /// </summary>
    LimitSwitch,
    /// <summary>
    /// X2 homes the X axis with the index search (ZHOMEX instead of HOMEX).
    /// </summary>
    X2
  }
}
