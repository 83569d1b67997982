namespace Brarito.Core
{
    public enum LogEntryType
    {
        Debug,
        InfoVerbose,
        Info,
        Normal,
        Warning,
        Error,
        ErrorAudit
    }
}
