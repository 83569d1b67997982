using System;
using System.IO;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// A process-wide logger that timestamps messages and writes them to a settable TextWriter, the
    /// console by default. Every overload funnels into Log(string, LogEntryType). That method
    /// filters by Level and serialises writes with a lock.
    /// </summary>
    public class LogHelper
    {
        private readonly object m_lock = new object();

        public static LogHelper Instance
        {
            get { return Singleton<LogHelper>.Instance; }
        }

        public TextWriter Writer { get; set; } = Console.Out;

        public LogEntryType Level { get; set; } = LogEntryType.Info;

        public bool IsLevelEnabled(LogEntryType type)
        {
            // Normal always passes; other types must be at least Level. With Level Info, Debug is
            // dropped and Warning is kept.
            return type == LogEntryType.Normal || type >= Level;
        }

        public void Log(string message)
        {
            Log(message, LogEntryType.Normal);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(format, args), LogEntryType.Normal);
        }

        public void Log(LogEntryType type, string format, params object[] args)
        {
            Log(string.Format(format, args), type);
        }

        public void Log(string message, Exception exception)
        {
            // Exceptions are logged at Error level, with the exception's text on the line after
            // the message.
            Log(message + Environment.NewLine + exception, LogEntryType.Error);
        }

        public void Log(string message, LogEntryType type)
        {
            if (!IsLevelEnabled(type))
                return;
            // The lock keeps lines from different threads from interleaving in the writer.
            lock (m_lock)
                Writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}", DateTime.Now, type, message);
        }
    }
}
