namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different flags that can be programmed for a slot. These flags are persisted
  /// in the VMZ database.
  /// </summary>
  public enum MerchFlags : long
  {
    /// <summary>
    /// Indicates that no flags are set.
    /// </summary>
    None,
    /// <summary>
    /// Indicates the disc loaded in the slot is thin. Some channels require specific thickness of
    /// media programmed to a slot.
    /// </summary>
    Thin,
    /// <summary>
    /// Indicates the disc loaded in the slot must be sent to the unload station.
    /// </summary>
    Unload,
    /// <summary>
    /// Indicates that the disc in the slot is marked as part of a system balance so normal stock movement
    /// skips it, passes it over, or handles it uniquely. This is usually because the disc may never move
    /// into the gripper itself.
    /// </summary>
    Rebalance
  }
}
