using System;
using System.IO;

namespace Brarito.Core
{
    public class LogHelper
    {
        private const LogEntryType Level = LogEntryType.Debug;
        private static readonly object _lock = new object();
        private readonly string _folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");

        private LogHelper()
        {
        }

        public static LogHelper Instance
        {
            get { return Singleton<LogHelper>.Instance; }
        }

        public bool IsLevelEnabled(LogEntryType type)
        {
            return type >= Level;
        }

        public void Log(string message)
        {
            Log(message, LogEntryType.Info);
        }

        public void Log(string format, params object[] args)
        {
            Log(args == null || args.Length == 0 ? format : string.Format(format, args), LogEntryType.Info);
        }

        public void Log(string message, Exception exception)
        {
            Log(message, exception, LogEntryType.Error);
        }

        public void Log(string message, LogEntryType type)
        {
            if (IsLevelEnabled(type))
            {
                Write("Brarito", type + " " + message);
            }
        }

        public void Log(string message, Exception exception, LogEntryType type)
        {
            Log(message + Environment.NewLine + exception, type);
        }

        public void LogTo(string logName, string message)
        {
            Write(logName, message);
        }

        public void LogError(string source, string message)
        {
            Log(source + ": " + message, LogEntryType.Error);
        }

        public void LogException(string message, Exception exception)
        {
            Log(message + Environment.NewLine + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace, LogEntryType.Error);
        }

        public void LogEntireException(string message, Exception exception)
        {
            Log(message, exception, LogEntryType.Error);
        }

        /// <summary>
        /// As LogEntireException, with the name of the operation that failed.
        /// </summary>
        public void LogEntireException(string message, Exception exception, string context)
        {
            Log(message + " [" + context + "]", exception, LogEntryType.Error);
        }

        private void Write(string logName, string text)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine;
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(_folder);
                    File.AppendAllText(Path.Combine(_folder, logName + ".log"), line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
