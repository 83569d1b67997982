namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the two potential operating modes of the controller.
  /// </summary>
  public enum ControllerMode
  {
    /// <summary>
    /// Normal controller capability.
    /// </summary>
    Normal = 1,
    /// <summary>
    /// A limited, emulated form of the controller.
    /// </summary>
    Emulated
  }
}
