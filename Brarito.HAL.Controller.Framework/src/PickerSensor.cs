namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the possible sensors that can appear on the picker board's
  /// read operation.
  /// </summary>
  public enum PickerSensor
  {
    /// <summary>
    /// Numbering starts at 1, so zero matches no named sensor.
    /// </summary>
    Sensor1 = 1,
    Sensor2 = 2,
    Sensor3 = 3,
    Sensor4 = 4,
    Sensor5 = 5,
    Sensor6 = 6
  }
}
