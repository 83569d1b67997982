namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the different success / failure cases of a motion object. These
  /// are read from the ASCII power board.
  /// </summary>
  public enum MotionResult
  {
    /// <summary>
    /// Represents the success of the motion action by the hardware.
    /// </summary>
    Success,
    /// <summary>
    /// Represents some sort of error condition (normally communication related)
    /// in the hardware.
    /// </summary>
    Error,
    /// <summary>
    /// Definitively represents that an attempt to read from the ASCII board failed.
    /// </summary>
    ArcusNotResponsive,
    /// <summary>
    /// Normally returned from the picker, this code means that an action in front
    /// of the picker ("sense 1 through 4") failed to clear.
    /// </summary>
    ObstructionDetected,
    /// <summary>
    /// Represents an invalid deck polled from the power board.
    /// </summary>
    DeckOutOfRange,
    /// <summary>
    /// Represents an invalid slot polled from the power board.
    /// </summary>
    SlotOutOfRange,
    /// <summary>
    /// Represents an invalid value for units given from the power board.
    /// </summary>
    UnitsOutOfRange,
    /// <summary>
    /// Represents the terminal phase of a timed out position command.
    /// </summary>
    Timeout,
    /// <summary>
    /// Represents the terminal phase of a failed record/playback,the only
    /// failure for the moment is lack of connection of the encoder ribbon to
    /// the motor driver board
    /// </summary>
    EncoderError,
    /// <summary>
    /// The vend door was not in the closed state.
    /// </summary>
    VendDoorNotClosed,
    /// <summary>
    /// The gripper arms were not retracted.
    /// </summary>
    GripperNotRetracted,
    /// <summary>
    /// An invalid move to the secure or rent location was given.
    /// </summary>
    InvalidMoveToSecureLocation,
    /// <summary>
    /// The location is valid but missing in the deck.
    /// </summary>
    LocationNotFound,
    /// <summary>
    /// An internal error with reading or writing sensors has been detected by the controller.
    /// </summary>
    SensorError,
    /// <summary>
    /// A move to rent location resulted in timeout
    /// </summary>
    GripperRentTimeout,
    /// <summary>
    /// the deck is an unexpected id
    /// </summary>
    InvalidResponse,
    /// <summary>
    /// Values are implicit and run in order from Success = 0, so FrontDoor is 16, DoorOpen 17 and
    /// MotorNotHomed 18. Inserting or reordering a member shifts every later value and changes any
    /// stored or compared numeric code.
    /// </summary>
    FrontDoor,
    DoorOpen,
    /// <summary>
    /// New members belong after this one so that existing numeric values stay the same. Success is
    /// zero and is the default.
    /// </summary>
    MotorNotHomed
  }
}
