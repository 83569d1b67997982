using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Brarito.Core;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Marks a static method as a Lua function; Name is the dotted Lua name, e.g. "kernel.log".
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class KernelFunctionAttribute : Attribute
    {
        public string Name { get; set; }

        /// <summary>
        /// Returns the Lua table the function goes into: the part of Name before the last dot.
        /// </summary>
        public string GetNamespace()
        {
            int index = Name.LastIndexOf('.');
            return index < 0 ? null : Name.Substring(0, index);
        }

        /// <summary>
        /// Finds every static method of the assembly, public or not, that carries the attribute.
        /// </summary>
        public static ReadOnlyCollection<KernelFunctionInfo> GetKernelFunctionInfos(Assembly assembly, string extensionName)
        {
            var infos = new List<KernelFunctionInfo>();
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attributes = (KernelFunctionAttribute[])method.GetCustomAttributes(typeof(KernelFunctionAttribute), false);
                    if (attributes.Length > 0)
                    {
                        infos.Add(new KernelFunctionInfo(method, attributes));
                    }
                }
            }

            LogHelper.Instance.Log("...{0} kernel functions found for '{1}'.", infos.Count, extensionName);
            return infos.AsReadOnly();
        }
    }
}
