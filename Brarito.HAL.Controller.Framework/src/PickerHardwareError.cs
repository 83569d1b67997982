namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Indicates the reasons for hardware failures when using picker operations.
  /// </summary>
  public enum PickerHardwareError
  {
    /// <summary>
    /// Represents successfull operation of the hardware.
    /// </summary>
    Success = 0,
    /// <summary>
    /// Represents a timeout failure of the gripper extend operation.
    /// </summary>
    GripperExtendTimeout = 1,
    /// <summary>
    /// Represents a timeout failure of the gripper retract operation.
    /// </summary>
    GripperRetractTimeout = 2,
    /// <summary>
    /// Represents a timeout failure of the gripper open operation.
    /// </summary>
    GripperOpenTimeout = 3,
    /// <summary>
    /// Represents a timeout failure of the gripper close operation.
    /// </summary>
    GripperCloseTimeout = 4,
    /// <summary>
    /// Represents a timeout failure of the gripper rent operation.
    /// </summary>
    GripperRentTimeout = 5,
    /// <summary>
    /// Represents a timeout failure of the track open operation.
    /// </summary>
    TrackOpenTimeout = 6,
    /// <summary>
    /// Represents a timeout failure of the track close operation.
    /// </summary>
    TrackCloseTimeout = 7,
    /// <summary>
    /// Represents an error failure of the sensor reading operation.
    /// </summary>
    SensorReadError = 8
  }
}
