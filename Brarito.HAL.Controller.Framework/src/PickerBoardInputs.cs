namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the different digital inputs from the picker board that are available.
  /// </summary>
  internal enum PickerBoardInputs
  {
    /// <summary>
    /// The explicit zero start makes the other inputs 1, 2 and 3.
    /// </summary>
    ExtendSensor = 0,
    RetractSensor,
    TrackClosed,
    TrackOpen
  }
}
