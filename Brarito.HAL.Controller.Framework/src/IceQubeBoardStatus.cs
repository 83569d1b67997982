namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different statuses for an IceQ board in the machine.
  /// </summary>
  public enum IceQubeBoardStatus
  {
    /// <summary>
    /// Represents that the IceQube system has no board present in the chassis and configured.
    /// </summary>
    NotConfigured = 0,
    /// <summary>
    /// Represents that the IceQube system has a board present and ther system reports no problems.
    /// </summary>
    Ok = 1,
    /// <summary>
    /// Represents an error condition in the IceQube board / system itself.
    /// </summary>
    Error = 2
  }
}
