namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the three possible states for a gripper: open, closed or rent.
  /// </summary>
  public enum GripperFingerState
  {
    /// <summary>
    /// Unknown is the initial state of a gripper, this is an indication that the controller
    /// does not know where the fingers are at. Useful for min-reset logic.
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Closed indicates that the gripper is in a closed state. This means
    /// that the fingers are closed and the closed sensor is active.
    /// </summary>
    Closed = 1,
    /// <summary>
    /// Open indicates that the gripper is in an opened state. This means
    /// that the fingers are opened and the open sensor is active.
    /// </summary>
    Open = 2,
    /// <summary>
    /// Rent indicates that the gripper is in the rent position. This means
    /// that the fingers are closed and the rent sensor is active.
    /// </summary>
    Rent = 3
  }
}
