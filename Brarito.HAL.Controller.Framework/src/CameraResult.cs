namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different success conditions of a CameraDevice operation.
  /// </summary>
  public enum CameraResult
  {
    /// <summary>
    /// Represents a failed capture operation.
    /// </summary>
    CaptureError,
    /// <summary>
    /// Represents a successful capture operation.
    /// </summary>
    Success
  }
}
