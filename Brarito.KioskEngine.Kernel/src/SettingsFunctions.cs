/*
 * Gives scripts string-typed access to two settings stores, IUserSettingsStore and
 * IMachineSettingsStore, where each value is addressed by a path and a key. It also lets scripts
 * register and remove named configuration callbacks with the environment notification service.
 * Each function looks up its service on every call with no null check, so these services must be
 * registered first.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;

namespace Brarito.KioskEngine.Kernel
{
    internal static class SettingsFunctions
    {
        [KernelFunction(Name = "kernel.getuservalue")]
        internal static string GetUserSettingValue(string path, string key)
        {
            return ServiceLocator.Instance.GetService<IUserSettingsStore>().GetValue<string>(path, key);
        }

        /// <summary>
        /// This overload shares its C# name with the one above but is registered under a separate
        /// kernel name. Scripts reach the form that takes a default by calling the name ending in
        /// "ordefault".
        /// </summary>
        [KernelFunction(Name = "kernel.getuservalueordefault")]
        internal static string GetUserSettingValue(string path, string key, string defaultValue)
        {
            return ServiceLocator.Instance.GetService<IUserSettingsStore>().GetValue<string>(path, key, defaultValue);
        }

        [KernelFunction(Name = "kernel.setuservalue")]
        internal static void SetUserSettingValue(string path, string key, string value)
        {
            // Values are read and written only as strings, with string passed as the type argument
            // in both directions.
            ServiceLocator.Instance.GetService<IUserSettingsStore>().SetValue<string>(path, key, value);
        }

        [KernelFunction(Name = "kernel.removeuserkey")]
        internal static void RemoveUserSettingKey(string path)
        {
            // RemoveKey takes only the path, while RemoveUserSettingValue below also names a key
            // within that path.
            ServiceLocator.Instance.GetService<IUserSettingsStore>().RemoveKey(path);
        }

        [KernelFunction(Name = "kernel.removeuservalue")]
        internal static void RemoveUserSettingValue(string path, string key)
        {
            ServiceLocator.Instance.GetService<IUserSettingsStore>().RemoveValue(path, key);
        }

        /// <summary>
        /// The machine functions mirror the user functions exactly; the only difference is the
        /// store they look up.
        /// </summary>
        [KernelFunction(Name = "kernel.getmachinevalue")]
        internal static string GetMachineSettingValue(string path, string key)
        {
            return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>(path, key);
        }

        [KernelFunction(Name = "kernel.getmachinevalueordefault")]
        internal static string GetMachineSettingValue(string path, string key, string defaultValue)
        {
            return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>(path, key, defaultValue);
        }

        [KernelFunction(Name = "kernel.setmachinevalue")]
        internal static void SetMachineSettingValue(string path, string key, string value)
        {
            ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>(path, key, value);
        }

        [KernelFunction(Name = "kernel.removemachinekey")]
        internal static void RemoveMachineSettingKey(string path)
        {
            ServiceLocator.Instance.GetService<IMachineSettingsStore>().RemoveKey(path);
        }

        [KernelFunction(Name = "kernel.removemachinevalue")]
        internal static void RemoveMachineSettingValue(string path, string key)
        {
            ServiceLocator.Instance.GetService<IMachineSettingsStore>().RemoveValue(path, key);
        }

        [KernelFunction(Name = "kernel.registerconfigurationcallback")]
        internal static void RegisterConfigurationCallback(string name, ConfigurationCallback callback)
        {
            // Callbacks are stored under a name, and RemoveConfigurationCallback must be given the
            // same name to unregister one.
            ServiceLocator.Instance.GetService<IEnvironmentNotificationService>().RegisterConfigurationCallback(name, callback);
        }

        [KernelFunction(Name = "kernel.removeconfigurationcallback")]
        internal static void RemoveConfigurationCallback(string name)
        {
            ServiceLocator.Instance.GetService<IEnvironmentNotificationService>().UnregisterConfigurationCallback(name);
        }
    }
}
