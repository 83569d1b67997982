/*
 * Collects the kernel functions of an assembly under an extension's name, lists them read-only,
 * and can be reset.
 */
using System.Collections.ObjectModel;
using System.Reflection;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface IKernelFunctionRegistryService
    {
        ErrorList Reset();
        ReadOnlyCollection<KernelFunctionInfo> GetKernelFunctions();
        void RegisterKernelFunctions(Assembly assembly, string extension);
    }
}
