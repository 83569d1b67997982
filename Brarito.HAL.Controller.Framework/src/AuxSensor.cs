namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines the different inputs available from the Aux board's digital inputs. 
  /// </summary>
  public enum AuxSensor
  {
    /// <summary>
    /// Represents the down position 
    /// </summary>
    QlmDown = 0,
    /// <summary>
    /// Represents the up position 
    /// </summary>
    QlmUp = 1,
    /// <summary>
    /// Represents the closed vend door sensor.
    /// </summary>
    VendDoorClosed = 2,
    /// <summary>
    /// Represents the sell vend door sensor.
    /// </summary>
    VendDoorSell = 3,
    /// <summary>
    /// Represents the rent vend door sensor.
    /// </summary>
    VendDoorRent = 4,
    /// <summary>
    /// Represents the QLM bay door sensor.
    /// </summary>
    QlmBayDoor = 5,
    /// <summary>
    /// Represents the Unused 1 slot from the Aux board.
    /// </summary>
    Unused1 = 6,
    /// <summary>
    /// Represents the QLM media presence sensor.
    /// </summary>
    QlmPresence = 7,
    /// <summary>
    /// Upper External Vend Door Open or Closed
    /// </summary>
    UpperExternalVend = 8,
    /// <summary>
    /// Lower External Vend Door Open or Closed
    /// </summary>
    LowerExternalVend = 9
  }
}
