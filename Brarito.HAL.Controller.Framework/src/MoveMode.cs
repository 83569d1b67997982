namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Indicates the gripper's direction of movement.
  /// </summary>
  public enum MoveMode
  {
    /// <summary>
    /// No direction is being used.
    /// </summary>
    None,
    /// <summary>
    /// The picker is putting a disc down and moving away from the slot.
    /// </summary>
    Put,
    /// <summary>
    /// The picker is moving towards a slot to get a disc.
    /// </summary>
    Get
  }
}
