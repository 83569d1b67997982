namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Indicates the different open/close states of the QLM door.
  /// </summary>
  public enum QlmDoorStatus
  {
    /// <summary>
    /// Values start at 1, so a default of zero matches neither state.
    /// </summary>
    Open = 1,
    Closed = 2
  }
}
