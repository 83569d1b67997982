using System.Collections.Generic;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// What a remote service result tells its provider to do next (wait and retry, release, jail ...), with the
    /// instruction's parameters.
    /// </summary>
    public class RemoteServiceProviderInstruction
    {
        public InstructionType Type { get; set; }

        public IDictionary<string, object> Parameters { get; } = new Dictionary<string, object>();
    }

    public enum InstructionType
    {
        Wait,
        WaitThenTryAgain,
        RetryNowAndResumeOnSuccess,
        Release,
        Jail,
        ReloadProvider
    }
}
