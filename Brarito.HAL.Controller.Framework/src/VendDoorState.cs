namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different states of the vend door after invoking a hardware operation.
  /// </summary>
  internal enum VendDoorState
  {
    /// <summary>
    /// Represents the vend door is now closed.the door has the media at the vend position
    /// </summary>
    Closed = 0,
    /// <summary>
    /// Represents the vend door is now open. the door is at the back so it does not block the  vend place
    /// </summary>
    Open = 1,
    /// <summary>
    /// Represents the vend door is now closed with a door position set to rent. the door returned the media to the drum
    /// </summary>
    Rent = 2
  }
}
