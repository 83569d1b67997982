namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different states or positions of the quick load bay.
  /// </summary>
  public enum QlmStatus
  {
    /// <summary>
    /// Represents the state where the quick load bay is at the top / up position.
    /// </summary>
    Engaged = 1,
    /// <summary>
    /// Represents the state where the quick load bay is at the bottom / down position.
    /// </summary>
    Disengaged = 2,
    /// <summary>
    /// Represents the state where the quick load bay is headed towards a position,
    /// it does not have a media presence sensor active.
    /// </summary>
    Empty = 3,
    /// <summary>
    /// Represents an error condition that the Aux board cannot be communicated with.
    /// </summary>
    AuxNotResponsive = 4
  }
}
