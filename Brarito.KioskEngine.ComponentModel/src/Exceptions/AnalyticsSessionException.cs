using System;

namespace Brarito.KioskEngine.ComponentModel.Exceptions
{
    /// <summary>
    /// Raised for an analytics session that is missing or already closed.
    /// </summary>
    public class AnalyticsSessionException : Exception
    {
        public AnalyticsSessionException(string message) : base(message)
        {
        }
    }
}
