using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// Holds the kernel functions found on attributed methods. The list only grows through
    /// RegisterKernelFunctions until Reset clears it, and registering the same assembly twice adds
    /// its functions twice.
    /// </summary>
    public class KernelFunctionRegistryService : IKernelFunctionRegistryService
    {
        private readonly List<KernelFunctionInfo> m_kernelFunctions = new List<KernelFunctionInfo>();

        /// <summary>
        /// The constructor is private, so the only instance is the one handed out by Singleton
        /// through Instance.
        /// </summary>
        private KernelFunctionRegistryService() { }

        /// <summary>
        /// Gets the default instance of the service
        /// </summary>
        public static KernelFunctionRegistryService Instance => Singleton<KernelFunctionRegistryService>.Instance;

        /// <summary>
        /// Resets the kernel function registry.
        /// </summary>
        public ErrorList Reset()
        {
            ErrorList errors = new ErrorList();
            // The list is cleared first so that only the core assembly's functions remain after a
            // reset. Extension functions must be registered again afterwards.
            m_kernelFunctions.Clear();

            // Load all kernel functions from the Core Kernel.
            RegisterKernelFunctions(typeof (KernelService).Assembly, "Core Server Engine");

            return errors;
        }

        /// <summary>
        /// Gets a list of kernel functions registered under the service
        /// </summary>
        public ReadOnlyCollection<KernelFunctionInfo> GetKernelFunctions()
        {
            // Callers get a read-only view over the live list, so later registrations show up in a
            // view that was fetched earlier.
            return m_kernelFunctions.AsReadOnly();
        }

        /// <summary>
        /// Registers a list of kernel functions from a set of attributed methods
        /// </summary>
        /// <param name="assembly">The assembly to load the functions from.</param>
        /// <param name="extension">The name of the extension that owns the kernel functions.</param>
        public void RegisterKernelFunctions(Assembly assembly, string extension)
        {
            // Functions are appended in the order the attribute helper returns them, and no
            // duplicate check is made.
            ReadOnlyCollection<KernelFunctionInfo> functions = KernelFunctionAttribute.GetKernelFunctionInfos(assembly, extension);
            m_kernelFunctions.AddRange(functions);
        }
    }
}
