using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface IKernelExtensionService
    {
        IEnumerable<IKernelExtension> Extensions { get; }

        /// <summary>
        /// True only when every extension host allows the switch; errors collects their reasons.
        /// </summary>
        bool CanSwitch(out ErrorList errors);
    }
}
