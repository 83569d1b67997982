/*
 * Routes settings whose path is "Store", matched without regard to case, to values in a registry
 * key under HKEY_LOCAL_MACHINE; every other path goes to the JSON file store in the base class.
 * Store values are read from the registry only, while writes and removals go to both the registry
 * and the file.
 */
using System;
using System.Globalization;
using System.IO;
using Brarito.KioskEngine.ComponentModel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The machine settings, in MachineSettings.json; the store's (the "Store" section: kiosk id, market, banner...)
    /// are kept in the registry key where the rental application's store manager reads them.
    /// </summary>
    public class MachineSettingsStore : SettingsStore, IMachineSettingsStore
    {
        private const string StoreSubKey = @"SOFTWARE\Brarito\REDS\Kiosk Engine\Store";
        private const string StoreKey = @"HKEY_LOCAL_MACHINE\" + StoreSubKey;

        public MachineSettingsStore(string dataPath)
            : base(Path.Combine(dataPath, "MachineSettings.json"))
        {
        }

        private static bool IsStore(string path) => string.Equals(path, "Store", StringComparison.OrdinalIgnoreCase);

        public override T GetValue<T>(string path, string key, T defaultValue)
        {
            if (!IsStore(path))
                return base.GetValue(path, key, defaultValue);
            object value = Registry.GetValue(StoreKey, key, null);
            // A missing registry value gives the default. A present value is converted through
            // JToken, so the stored text "42" read as int gives 42.
            return value == null ? defaultValue : JToken.FromObject(value).ToObject<T>();
        }

        public override void SetValue<T>(string path, string key, T value)
        {
            if (IsStore(path))
                Registry.SetValue(StoreKey, key, Convert.ToString(value, CultureInfo.InvariantCulture));
            base.SetValue(path, key, value);
        }

        public override void RemoveValue(string path, string key)
        {
            if (IsStore(path))
            {
                // OpenSubKey returns null when the key is missing, and DeleteValue with false
                // ignores a missing value, so removing an absent setting does not throw.
                using (RegistryKey store = Registry.LocalMachine.OpenSubKey(StoreSubKey, true))
                    store?.DeleteValue(key, false);
            }
            base.RemoveValue(path, key);
        }
    }
}
