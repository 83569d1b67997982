namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Different success and failure results of moving the quick load module and its related hardware. 
  /// </summary>
  public enum QlmMotionResult
  {
    /// <summary>
    /// Represents a home operation failure in the quick load module. 
    /// </summary>
    HomeXTimeout,
    /// <summary>
    /// Represents a generic operation failure / timeout.
    /// </summary>
    Timeout,
    /// <summary>
    /// Represents a successful operation of the hardware.
    /// </summary>
    Success,
    /// <summary>
    /// Represents a communication error between the QLM and the kiosk.
    /// </summary>
    CommunicationError,
    /// <summary>
    /// Represents a failure case when the quick load module has not been engaged (it's not up).
    /// </summary>
    QlmNotEngaged,
    /// <summary>
    /// Represents an error case when the quick load bay has been determined to be empty
    /// </summary>
    QlmBayEmpty
  }
}
