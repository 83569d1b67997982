namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents the way the controller loads / saves configuration data.
  /// </summary>
  public enum Storage
  {
    /// <summary>
    /// Data is not loaded / saved from anywhere.
    /// </summary>
    None,
    /// <summary>
    /// Data is read / written to / from an INI file.
    /// </summary>
    File,
    /// <summary>
    /// Data is read / written to / from the windows registry.
    /// </summary>
    Registry,
    /// <summary>
    /// Data is read / written to / from a VistaDB database.
    /// </summary>
    VistaDB
  }
}
