using System.ComponentModel;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different versions of the ASCII power blocks in the kiosk.
  /// </summary>
  public enum MotionControllerType
  {
    /// <summary>
    /// The newer output from Arcus. This one includes an internal watchdog and is able to survive
    /// power disruptions.
    /// </summary>
    [Description( "Arcus" )]
    Arcus,
    /// <summary>
    /// The newer, newer kid around the block -- this includes more pins and improved internal
    /// power and communication protection.
    /// </summary>
    [Description( "NextGen" )]
    NextGen
  }
}
