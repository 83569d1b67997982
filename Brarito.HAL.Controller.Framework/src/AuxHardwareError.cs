namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different error conditions that can occur as part of Aux
  /// board / hardware operations.
  /// </summary>
  public enum AuxHardwareError
  {
    /// <summary>
    /// Represents the successful operation condition.
    /// </summary>
    Success = 0,
    /// <summary>
    /// Represents some sort of communication error with the AUX board.
    /// </summary>
    CommunicationError = 1,
    /// <summary>
    /// Represents a timeout condition with closing the vend door.
    /// </summary>
    VendDoorCloseTimeout = 2,
    /// <summary>
    /// Represents a timeout with the vend rental door.
    /// </summary>
    VendDoorRentTimeout = 3,
    /// <summary>
    /// Represents a timeout with the quick load module and its engaging capability.
    /// </summary>
    QlmEngageTimeout = 4,
    /// <summary>
    /// Represents a timeout with the quick load module and its disengaging capability.
    /// </summary>
    QlmDisengageTimeout = 5,
    /// <summary>
    /// Represents a timeout error with re-homing the quick load lip.
    /// </summary>
    QlmHomeXTimeout = 6
  }
}
