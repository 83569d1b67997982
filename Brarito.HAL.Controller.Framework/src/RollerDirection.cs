namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the three possible states for the roller: in, out or none.
  /// </summary>
  public enum RollerDirection
  {
    /// <summary>
    /// In indicates the roller is bringing media into the slot.
    /// </summary>
    In,
    /// <summary>
    /// Out indicates the roller is ejecting media out of the slot.
    /// </summary>
    Out,
    /// <summary>
    /// None indicates the roller is not activated.
    /// </summary>
    None
  }
}
