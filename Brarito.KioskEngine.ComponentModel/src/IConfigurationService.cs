/*
 * Contract for reading settings from registered configuration files. The lifecycle calls return an
 * ErrorList instead of throwing. Each lookup returns whether the setting was found and gives the
 * value through an out parameter, typed, as an object, as a time range, or as full
 * ConfigurationData rows. ConfigurationServiceExtensions adds a ref form of TryGetValue on top of
 * the out form.
 */
using System;
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Settings read from monitored configuration files, each known by a key; the shorter
    /// overloads use the file's default category.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// These lifecycle calls report problems in the returned ErrorList; warnings in it do not
        /// count as errors for ContainsError.
        /// </summary>
        ErrorList Initialize();
        ErrorList Add(string key, string filepath, string defaultCategory, TimeSpan? checkTime, Func<bool> canActivate, Action activateAction);
        ErrorList Add(string key, string filepath, string defaultCategory);
        ErrorList Remove(string key);
        ErrorList RemoveAll();
        List<ConfigurationClientItem> GetItems();
        ErrorList Start();
        ErrorList Stop();
        bool GetCategoryNames(string key, out List<string> list);
        bool GetSettingNames(string key, out List<string> list);
        bool GetSettingNames(string key, string category, out List<string> list);
        bool TryGetValue<T>(string key, string category, string setting, out T value);
        bool TryGetValue<T>(string key, string setting, out T value);
        bool TryGetTimeSpanRangeValue(string key, string category, string setting, out TimeSpan? startTime, out TimeSpan? endTime);
        bool TryGetObject(string key, string category, string setting, out object value);
        bool TryGetObject(string key, string setting, out object value);
        bool TryGetConfigurationData(string key, string category, string setting, out ConfigurationData value);
        bool TryGetConfigurationData(string key, string setting, out ConfigurationData value);
        bool GetAllConfigurationData(string key, out List<ConfigurationData> list);
        bool GetAllConfigurationData(string key, string category, string setting, out List<ConfigurationData> list);
        bool GetAllConfigurationData(string key, string setting, out List<ConfigurationData> list);
    }

    public static class ConfigurationServiceExtensions
    {
        /// <summary>
        /// The setting's value into value, which is left as it was when the setting is missing.
        /// </summary>
        public static bool TryGetValue<T>(this IConfigurationService service, string key, string category, string setting, ref T value)
        {
            // The value is read into a temporary first. Passing value itself as the out argument
            // would overwrite the caller's default even when the lookup fails.
            if (!service.TryGetValue(key, category, setting, out T found))
                return false;
            value = found;
            return true;
        }
    }
}
