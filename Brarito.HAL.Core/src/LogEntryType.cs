/*
 * Severities in rising order; LogHelper filters them with >=.
 */
namespace Brarito.HAL.Core
{
    public enum LogEntryType
    {
        Normal,
        Debug,
        Info,
        Warning,
        Error
    }
}
