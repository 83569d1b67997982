/*
 * Event arguments that carry a single exception, set once and read-only afterwards.
 */
using System;

namespace Brarito.Lua
{
    public class HookExceptionEventArgs : EventArgs
    {
        public HookExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
