#region

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;

#endregion

namespace Brarito.KioskEngine.Kernel
{
    internal static class MacroFunctions
    {
        /// <summary>
        /// Adds a new macro to the service.
        /// </summary>
        /// <param name="name">The name of the macro.</param>
        /// <param name="value">The value for the macro.</param>
        [KernelFunction(Name = "kernel.setmacro")]
        internal static void SetMacro(string name, string value)
        {
            // With no macro service registered the call does nothing.
            var service = ServiceLocator.Instance.GetService<IMacroService>();
            if (service == null)
                return;
            service[name] = value;
        }

        /// <summary>
        /// Gets the value of an existing macro.
        /// </summary>
        /// <param name="name">The name of the macro.</param>
        /// <returns>The value of the macro found in the service, null otherwise.</returns>
        [KernelFunction(Name = "kernel.getmacro")]
        internal static string GetMacro(string name)
        {
            var service = ServiceLocator.Instance.GetService<IMacroService>();
            // Returns null both when the service is missing and when the service yields null for
            // the name.
            return service?[name];
        }

        /// <summary>
        /// Expands an existing string with the macro service.
        /// </summary>
        /// <param name="value">The string containing macro names.</param>
        /// <returns>The expanded string, null otherwise.</returns>
        [KernelFunction(Name = "kernel.expandmacros")]
        internal static string ExpandRuntimeMacros(string value)
        {
            var service = ServiceLocator.Instance.GetService<IMacroService>();
            // Null means the macro service is not available, not that expansion produced nothing.
            return service != null ? 
                service.ExpandProperties(value) : null;
        }
    }
}
