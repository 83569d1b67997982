namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Unknown is zero, so a new fan status starts as Unknown. It becomes NotConfigured once
  /// reported, then On or Off.
  /// </summary>
  public enum FanStatus
  {
    /// <summary>
    /// Initial state of a fan on startup, this would typically indicate that
    /// the fan has still not been reported by GetStatus()
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// The fan has been reported by GetStatus() but not configured through
    /// ConfigureFan() yet
    /// </summary>
    NotConfigured,
    /// <summary>
    /// The fan is on and the configuration is that of when its on
    /// </summary>
    On,
    /// <summary>
    /// The fan is off and the configuration is that of when its off
    /// </summary>
    Off
  }
}
