namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different methods that can be used to center a disk
  /// in the gripper.
  /// </summary>
  public enum CenterDiskMethod
  {
    /// <summary>
    /// Represents no active disk centering method.
    /// </summary>
    None,
    /// <summary>
    /// Used on units with a drum, that involves the drum and back centering
    /// method.
    /// </summary>
    DrumAndBack,
    /// <summary>
    /// Used on units with a vend door, that involves the vend door and back centering
    /// method.
    /// </summary>
    VendDoorAndBack
  }
}
