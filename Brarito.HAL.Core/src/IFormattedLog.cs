namespace Brarito.HAL.Core
{
    /// <summary>
    /// A writer of log messages tagged with an entry type, Normal by default.
    /// </summary>
    public interface IFormattedLog
    {
        void WriteFormatted(string message, LogEntryType type = LogEntryType.Normal);
    }
}
