/*
 * Reads, writes and deletes registry keys and values under HKEY_LOCAL_MACHINE for Lua scripts.
 * Every function catches and logs exceptions, so a missing key, a missing value or denied access
 * gives null or no effect instead of an error in the script.
 */
using System;
using Microsoft.Win32;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
    internal static class RegistryFunctions
    {
        /// <summary>
        /// Opens the key read-only and returns the value converted to a string through
        /// ConversionHelper, or null when the key or value doesn't exist or the read fails.
        /// </summary>
        [KernelFunction(Name = "kernel.getregistryvalue")]
        internal static string GetValue(string path, string key)
        {
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(path);
                if (registryKey == null)
                    return null;
                object objectValue = registryKey.GetValue(key);
                registryKey.Close();
                return objectValue == null
                    ? null
                    : (string)ConversionHelper.ChangeType(objectValue, typeof(string));
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in RegistryFunctions.GetValue.", ex);
            }
            return null;
        }

        [KernelFunction(Name = "kernel.setregistryvalue")]
        internal static void SetValue(string path, string key, string value)
        {
            try
            {
                // CreateSubKey opens the key, creating it and any missing parents; a string value
                // is stored as a REG_SZ entry.
                RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(path);
                registryKey?.SetValue(key, value);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in RegistryFunctions.SetValue.", ex);
            }
        }

        [KernelFunction(Name = "kernel.removeregistrykey")]
        internal static void RemoveKey(string path)
        {
            try
            {
                // Deletes the key with all its subkeys; a key that doesn't exist throws, and the
                // exception is only logged.
                Registry.LocalMachine.DeleteSubKeyTree(path);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in RegistryFunctions.RemoveKey.", ex);
            }
        }

        [KernelFunction(Name = "kernel.removeregistryvalue")]
        internal static void RemoveValue(string path, string key)
        {
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(path, true);
                if (registryKey == null)
                    return;
                // Throws when the value doesn't exist, which is logged like any other failure.
                registryKey.DeleteValue(key);
                registryKey.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in RegistryFunctions.RemoveValue.", ex);
            }
        }
    }
}
