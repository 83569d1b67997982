namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Lists the known boards.
  /// </summary>
  public enum KnownBoards
  {
    /// <summary>
    /// None is zero, so an unset board value reads as None.
    /// </summary>
    None,
    Picker,
    Aux,
    Serial
  }
}
