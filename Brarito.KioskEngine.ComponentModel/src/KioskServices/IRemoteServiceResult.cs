using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The outcome of a remote service call: the errors and the named values it returned.
    /// </summary>
    public interface IRemoteServiceResult
    {
        bool Success { get; set; }
        ErrorList Errors { get; }
        IDictionary<string, object> Properties { get; }
    }
}
