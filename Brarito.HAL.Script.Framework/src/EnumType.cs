/*
 * Declares the enumerations and string constants used across the script framework: configuration
 * kinds, connection and execution-context states, disc filing and reading outcomes, program
 * priorities, stack ends and variable actions.
 */
namespace Brarito.HAL.Script.Framework
{
  public enum ConfigType
  {
    Barcode = 1,
    Camera = 2,
    Controller = 3,
    Script = 4
  }

  public enum ConnectionState
  {
    Connected = 0,

    Disconnected = 1
  }

  public enum ExecutionContextStatus
  {
    Suspended = 0,

    Pending = 1,

    Running = 2,

    Errored = 3,

    Stopped = 4,

    Garbage = 5,

    Completed = 6
  }

  internal enum FileDiscStatus
  {
    Success,
    NotFiled,
    MachineFull
  }

  /// <summary>
  /// The numbers run opposite to the names, from Immediate at 0 to Lowest at 7, so a smaller number
  /// means a higher priority.
  /// </summary>
  public enum ProgramPriority
  {
    Lowest = 7,
    Low = 6,
    BelowNormal = 5,
    Normal = 4,
    AboveNormal = 3,
    High = 2,
    Highest = 1,
    Immediate = 0
  }

  internal enum ReadDiscStatus
  {
    Success = 0,
    CaptureError,
    DuplicateImageDetected,
    BlackImageDetected
  }

  internal static class ResultConstants
  {
    internal const string ResultPrefix = "RESULT";
    internal const string EmptyItemToken = "~";
  }

  internal enum StackEnd
  {
    None = 0, 
    Bottom = 1, 
    Top = 2
  }

  internal enum VariableAction
  {
    Unknown = 0,
    Def = 1,
    Use = 2
  }
}
