namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the error conditions that can occur as part of camera operation.
  /// </summary>
  public enum CameraError
  {
    /// <summary>
    /// Represents a successful operation inside the camera.
    /// </summary>
    None,
    /// <summary>
    /// Represents some sort of capture operation failure.
    /// </summary>
    CaptureFailure,
    /// <summary>
    /// Represents a video capture device that is getting images,
    /// but the entire image is completely black.
    /// </summary>
    BlackImage
  }
}
