using System;

namespace Brarito.Lua
{
    /// <summary>
    /// An error raised while a Lua chunk was compiled or run. When the error came from .NET code called by
    /// the script, <see cref="IsNetException"/> is set, <see cref="Exception.InnerException"/> holds the .NET
    /// exception and <see cref="Source"/> holds the script location ("chunk:line: ") that called into .NET.
    /// </summary>
    public class LuaScriptException : LuaException
    {
        private readonly string m_source;

        public LuaScriptException(string message, string source, bool isNetException, Exception innerException)
            : base(message, innerException)
        {
            m_source = source;
            IsNetException = isNetException;
        }

        public bool IsNetException { get; }

        public override string Source
        {
            get { return m_source; }
            set { }
        }

        public override string ToString()
        {
            return GetType().FullName + ": " + m_source + Message;
        }
    }
}
