/*
 * Pairs a reflected method with the KernelFunction attributes found on it; GetKernelFunctionInfos
 * builds one for each attributed static method.
 */
using System.Reflection;

namespace Brarito.KioskEngine.ComponentModel
{
    public class KernelFunctionInfo
    {
        public KernelFunctionInfo(MethodInfo method, KernelFunctionAttribute[] attributes)
        {
            Method = method;
            Attributes = attributes;
        }

        public MethodInfo Method { get; }

        public KernelFunctionAttribute[] Attributes { get; }
    }
}
