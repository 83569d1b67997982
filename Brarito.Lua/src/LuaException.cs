using System;

namespace Brarito.Lua
{
    /// <summary>
    /// An error raised by the Lua runtime.
    /// </summary>
    public class LuaException : Exception
    {
        public LuaException(string message)
            : base(message)
        {
        }

        public LuaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
