namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// This enum represents the different potential outcomes of the
  /// XY gripper peeking the depth sensor to check for the presence of
  /// media in a gripper. Clients use this to determine if media is where
  /// it should be.
  /// </summary>
  public enum GripperPeekResult
  {
    /// <summary>
    /// The media is there and active.
    /// </summary>
    Full,
    /// <summary>
    /// The sensor sees no media.
    /// </summary>
    Empty
  }
}
