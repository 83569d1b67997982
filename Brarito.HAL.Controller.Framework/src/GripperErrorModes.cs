/*
 * Gripper operation outcomes; the default value zero is GripperArmMovementFailure, not Success.
 */
namespace Brarito.HAL.Controller.Framework
{
  public enum GripperErrorModes
  {
    GripperArmMovementFailure,
    GripperFingerMovementFailure,
    Success,
    Timeout,
    LocationOutOfRange
  }
}
