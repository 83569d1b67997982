/*
 * Carries a remote call's success flag, its errors and its named result values. The error list and
 * the property dictionary are created with the object and can only be filled, not replaced.
 */
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.KioskEngine.Environment
{
    public partial class RemoteServiceResult : IRemoteServiceResult
    {
        public bool Success { get; set; }
        public ErrorList Errors { get; } = new ErrorList();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
