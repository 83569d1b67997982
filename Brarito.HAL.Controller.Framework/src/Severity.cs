namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines different severity levels for actions such as listing events.
  /// </summary>
  public enum Severity
  {
    /// <summary>
    /// Represents a message of non-importance. Particular to DEM.
    /// </summary>
    Informational = 0,
    /// <summary>
    /// Represents a warning from the system or DEM.
    /// </summary>
    Warning = 1,
    /// <summary>
    /// Represents an error that the system recovered from, DEM sees this as high importance.
    /// </summary>
    SelfHealingError = 2,
    /// <summary>
    /// Represents a problem that requires attention from a client.
    /// </summary>
    AttentionRequired = 3,
    /// <summary>
    /// Represents the most fatal / important case of an event to DEM.
    /// </summary>
    Fatal = 4,
    /// <summary>
    /// Used with HardwareEvent to say "list me every event, not just one."
    /// </summary>
    All = 5
  }
}
