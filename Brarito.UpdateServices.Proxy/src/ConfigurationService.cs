using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.UpdateManager.Client;

namespace Brarito.UpdateServices.Proxy
{
    /// <summary>
    /// UpdateManagerClient.ConfigurationClient Singleton wrapper for Brarito.KioskEngine.ComponentModel.IConfigurationService
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        #region Singleton

        /// <summary>
        /// Singleton access to the UpdateManagerClient.ConfigurationClient
        /// </summary>
        public static ConfigurationService Instance => Singleton<ConfigurationService>.Instance;

        #endregion

        #region IConfigurationService routing methods

        /// <summary>
        /// Initialize the component.
        /// </summary>
        /// <returns></returns>
        public ErrorList Initialize()
        {
            // Every routing method returns a fresh list; an empty list means the call to the
            // configuration client succeeded.
            ErrorList errors = new ErrorList();

            try
            {
                ConfigurationClient.Instance.Initialize();
                // The update manager delivers each configuration as <key>.json in the engine's Configuration folder.
                string delivered = Path.Combine(ServiceLocator.Instance.GetService<IEngineApplication>()?.DataPath ?? string.Empty, "Configuration");
                if (Directory.Exists(delivered))
                {
                    foreach (string file in Directory.GetFiles(delivered, "*.json"))
                        ConfigurationClient.Instance.Add(Path.GetFileNameWithoutExtension(file), file, "General");
                }
                // Registration runs only after the client initialized, so a failing client leaves
                // no IConfigurationService in the locator and the exception comes back as CS0001.
                ServiceLocator.Instance.AddService(typeof(IConfigurationService), Instance);
            }
            catch (Exception ex)
            {
                // Each wrapper has its own code (CS0001 to CS0007), so a logged error names the
                // method that failed even though the message text is shared.
                errors.Add(Error.NewError("CS0001", "Unhandled exception occurred in ConfigurationSerivce.Initialize", ex));
            }

            return errors;
        }

        /// <summary>
        /// Add an additional configuration file to the collection of monitored configuration files.
        /// </summary>
        /// <param name="key">The key identifying the configuration data</param>
        /// <param name="filepath">The file path to the configuration data file</param>
        /// <param name="defaultCategory">The default category to use when no category is explicitly declared when accessing data.</param>
        /// <returns></returns>
        public ErrorList Add(string key, string filepath, string defaultCategory, TimeSpan? checkTime, Func<bool> canActivate, Action activateAction)
        {
            ErrorList errors = new ErrorList();

            try
            {
                // This overload forwards the check time and the activation callbacks; unlike the
                // short overload, every exception here becomes CS0002.
                ConfigurationClient.Instance.Add(key, filepath, defaultCategory, checkTime, canActivate, activateAction);
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("CS0002", "Unhandled exception occurred in ConfigurationSerivce.Add", ex));
            }

            return errors;
        }

        /// <summary>
        /// Add an additional configuration file to the collection of monitored configuration files.
        /// </summary>
        /// <param name="key">The key identifying the configuration data</param>
        /// <param name="filepath">The file path to the configuration data file</param>
        /// <param name="defaultCategory">The default category to use when no category is explicitly declared when accessing data.</param>
        /// <returns></returns>
        public ErrorList Add(string key, string filepath, string defaultCategory)
        {
            ErrorList errors = new ErrorList();

            try
            {
                // The short overload is the one that tolerates a failed activation: an exception
                // whose message starts with "Index (zero based)" is only logged and the call still
                // returns an empty list.
                ConfigurationClient.Instance.Add(key, filepath, defaultCategory);
            }
            catch (Exception ex) when (ex.Message.StartsWith("Index (zero based)"))
            {
                // The filter matches on message text, so any other exception carrying the same
                // prefix is swallowed too, and a changed message would turn this case into CS0003.
                LogHelper.Instance.LogException("Suppress known error iterating thru errors from config client when cannot communicate with UM to activate", ex);
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("CS0003", "Unhandled exception occurred in ConfigurationSerivce.Add", ex));
            }

            return errors;
        }

        /// <summary>
        /// Remove a configuration file from the collection of monitored configuration files.
        /// </summary>
        /// <param name="key">The key identifying the configuration data</param>
        /// <returns></returns>
        public ErrorList Remove(string key)
        {
            ErrorList errors = new ErrorList();

            try
            {
                ConfigurationClient.Instance.Remove(key);
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("CS0004", "Unhandled exception occurred in ConfigurationSerivce.Remove", ex));
            }

            return errors;
        }

        /// <summary>
        /// Remove all configuration files being monitored.
        /// </summary>
        /// <returns></returns>
        public ErrorList RemoveAll()
        {
            ErrorList errors = new ErrorList();

            try
            {
                ConfigurationClient.Instance.RemoveAll();
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("CS0005", "Unhandled exception occurred in ConfigurationSerivce.RemoveAll", ex));
            }

            return errors;
        }

        /// <summary>
        /// Returns the list of items which are being monitored in the current configuration.
        /// </summary>
        /// <returns></returns>
        public List<KioskEngine.ComponentModel.ConfigurationClientItem> GetItems()
        {
            // The client item type and the kiosk item type are distinct classes with the same
            // fields, so each item is copied by hand; exceptions are not caught here and reach the
            // caller.
            List<UpdateManager.Client.ConfigurationClientItem> itemList = ConfigurationClient.Instance.GetItems();
            List<KioskEngine.ComponentModel.ConfigurationClientItem> newList = new List<KioskEngine.ComponentModel.ConfigurationClientItem>();

            foreach (var item in itemList)
            {
                // Only the Has flags are carried across, never the callbacks, so callers can see
                // that a callback exists but cannot invoke it.
                newList.Add(new KioskEngine.ComponentModel.ConfigurationClientItem() { Key = item.Key, DefaultCategory = item.DefaultCategory, CheckTime = item.CheckTime, FilePath = item.FilePath, HasCanActivate = item.HasCanActivate, HasActivateAction = item.HasActivateAction });
            }

            return newList;
        }

        /// <summary>
        /// Start monitoring the configured files.
        /// </summary>
        /// <returns></returns>
        public ErrorList Start()
        {
            ErrorList errors = new ErrorList();

            try
            {
                ConfigurationClient.Instance.Start();
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("CS0006", "Unhandled exception occurred in ConfigurationSerivce.Start", ex));
            }

            return errors;
        }

        /// <summary>
        /// Stop monitoring the configuration files.
        /// </summary>
        /// <returns></returns>
        public ErrorList Stop()
        {
            ErrorList errors = new ErrorList();

            try
            {
                ConfigurationClient.Instance.Stop();
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("CS0007", "Unhandled exception occurred in ConfigurationSerivce.Stop", ex));
            }

            return errors;
        }

        /// <summary>
        /// Get the list of category names for the key
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="list">OUT: the category name list</param>
        /// <returns></returns>
        public bool GetCategoryNames(string key, out List<string> list)
        {
            // The lookup methods below pass straight through: they return the client's bool and
            // out value unchanged and do not catch exceptions.
            return ConfigurationClient.Instance.GetCategoryNames(key, out list);
        }

        /// <summary>
        /// Get the list of setting names for the key
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="list">OUT: the setting name list</param>
        /// <returns></returns>
        public bool GetSettingNames(string key, out List<string> list)
        {
            return ConfigurationClient.Instance.GetSettingNames(key, out list);
        }

        /// <summary>
        /// Get the list of setting names for the key
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="category">the category name used by the configuration data</param>
        /// <param name="list">OUT: the setting names</param>
        /// <returns></returns>
        public bool GetSettingNames(string key, string category, out List<string> list)
        {
            return ConfigurationClient.Instance.GetSettingNames(key, category, out list);
        }

        /// <summary>
        /// Gets the value associated with key, category and setting.
        /// </summary>
        /// <typeparam name="T">The data type expected</typeparam>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="category">the category name used by the configuration data</param>
        /// <param name="setting">the setting name used by the configuration data</param>
        /// <param name="value">OUT: the setting value</param>
        /// <returns></returns>
        public bool TryGetValue<T>(string key, string category, string setting, out T value)
        {
            return ConfigurationClient.Instance.TryGetValue<T>(key, category, setting, out value);
        }

        /// <summary>
        /// Gets a time span range ("h:mm-h:mm") associated with key, category and setting.
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="category">the category name used by the configuration data</param>
        /// <param name="setting">the setting name used by the configuration data</param>
        /// <param name="startTime">OUT: the start value of the timespan range expressed in hours and minutes</param>
        /// <param name="endTime">OUT: the end value of the timespan range expressed in hours and minutes</param>
        /// <returns></returns>
        public bool TryGetTimeSpanRangeValue(string key, string category, string setting, out TimeSpan? startTime, out TimeSpan? endTime)
        {
            // Both outputs stay null whenever the method returns false, so callers may test either
            // the bool or the nulls.
            startTime = null;
            endTime = null;
            string val = null;
            var found = false;

            // A missing setting returns false without logging; only a value that is present but
            // unusable is logged.
            if (ConfigurationClient.Instance.TryGetValue(key, category, setting, out val))
            {
                // The value must split into exactly two parts on '-', so "8:00-17:30" is accepted
                // and "8:00-12:00-17:00" is rejected.
                var times = val.Split('-');
                if (times.Length == 2)
                {
                    // The format takes one or more hour digits and exactly two minute digits, with
                    // no seconds and no spaces: "8:00" parses to 08:00:00, while "8:0" or " 8:00"
                    // fail.
                    if (TimeSpan.TryParseExact(times[0], @"h\:mm", DateTimeFormatInfo.InvariantInfo, System.Globalization.TimeSpanStyles.None, out TimeSpan start) &&
                        TimeSpan.TryParseExact(times[1], @"h\:mm", DateTimeFormatInfo.InvariantInfo, System.Globalization.TimeSpanStyles.None, out TimeSpan end))
                    {
                        // Equal times pass, so "9:00-9:00" is a zero-length range; a range that
                        // crosses midnight, such as "22:00-6:00", is rejected.
                        if (start <= end)
                        {
                            startTime = start;
                            endTime = end;
                            found = true;
                        }
                        else
                        {
                            LogHelper.Instance.Log($"Error in ConfigurationService.TryGetTimeSpanRangeValue: end time is less than start time : {val} for key: {key}, category: {category}, setting: {setting}");
                        }
                    }
                }

                // A reversed range logs twice: once for the order and once here as invalid.
                if (!found)
                {
                    LogHelper.Instance.Log($"Error in ConfigurationService.TryGetTimeSpanRangeValue: invalid time span range value : {val} for key: {key}, category: {category}, setting: {setting}");
                }
            }

            return found;
        }

        /// <summary>
        /// Gets the value associated with key and setting.
        /// </summary>
        /// <typeparam name="T">The data type expected</typeparam>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="setting">the setting name used by the configuration data</param>
        /// <param name="value">OUT: the setting value</param>
        /// <returns></returns>
        public bool TryGetValue<T>(string key, string setting, out T value)
        {
            return ConfigurationClient.Instance.TryGetValue<T>(key, setting, out value);
        }
        /// <summary>
        /// Gets the value associated with key, category and setting as an object.
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="category">the category name used by the configuration data</param>
        /// <param name="setting">the setting name used by the configuration data</param>
        /// <param name="value">OUT: the setting value</param>
        /// <returns></returns>
        public bool TryGetObject(string key, string category, string setting, out Object value)
        {
            return ConfigurationClient.Instance.TryGetObject(key, category, setting, out value);
        }

        /// <summary>
        /// Gets the value associated with key and setting as an object.
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="setting">the setting name used by the configuration data</param>
        /// <param name="value">OUT: the setting value</param>
        /// <returns></returns>
        public bool TryGetObject(string key, string setting, out Object value)
        {
            return ConfigurationClient.Instance.TryGetObject(key, setting, out value);
        }
        /// <summary>
        /// Try to get the configuration setting data.
        /// </summary>
        /// <param name="key">the configuration filter key that identifies a file or string</param>
        /// <param name="category">the category name used by the configuration data</param>
        /// <param name="setting">the setting name used by the configuration data</param>
        /// <param name="value">OUT: the setting value</param>
        /// <returns></returns>
        public bool TryGetConfigurationData(string key, string category, string setting, out ConfigurationData value)
        {
            // The out value is null whenever the lookup returns false, and the client object is
            // converted only on success.
            value = null;
            UpdateManager.Client.ClientConfigurationData configdata;
            bool result = Brarito.UpdateManager.Client.ConfigurationClient.Instance.TryGetConfigurationData(key,
                category, setting, out configdata);
            if (result)
            {
                value = ToConfigurationData(configdata);
            }
            return result;
        }

        public bool TryGetConfigurationData(string key, string setting, out ConfigurationData value)
        {
            value = null;
            UpdateManager.Client.ClientConfigurationData configdata;
            bool result = Brarito.UpdateManager.Client.ConfigurationClient.Instance.TryGetConfigurationData(key,
                setting, out configdata);
            if (result)
            {
                value = ToConfigurationData(configdata);
            }
            return result;
        }

        public bool GetAllConfigurationData(string key, out List<ConfigurationData> list)
        {
            // The out list is never null: on failure it is empty, and on success it holds one
            // converted entry per client entry, in the same order.
            list = new List<ConfigurationData>();
            List<UpdateManager.Client.ClientConfigurationData> lstDatas;
            bool result = Brarito.UpdateManager.Client.ConfigurationClient.Instance.GetAllConfigurationData(key,
                out lstDatas);
            if (result)
            {
                foreach (UpdateManager.Client.ClientConfigurationData data in lstDatas)
                {
                    list.Add(ToConfigurationData(data));
                }
            }
            return result;
        }


        public bool GetAllConfigurationData(string key, string category, string setting, out List<ConfigurationData> list)
        {
            list = new List<ConfigurationData>();
            List<UpdateManager.Client.ClientConfigurationData> lstDatas;
            bool result = Brarito.UpdateManager.Client.ConfigurationClient.Instance.GetAllConfigurationData(key,
                category, setting, out lstDatas);
            if (result)
            {
                foreach (UpdateManager.Client.ClientConfigurationData data in lstDatas)
                {
                    list.Add(ToConfigurationData(data));
                }
            }
            return result;
        }

        public bool GetAllConfigurationData(string key, string setting, out List<ConfigurationData> list)
        {
            list = new List<ConfigurationData>();
            List<UpdateManager.Client.ClientConfigurationData> lstDatas;
            bool result = Brarito.UpdateManager.Client.ConfigurationClient.Instance.GetAllConfigurationData(key,
                setting, out lstDatas);
            if (result)
            {
                foreach (UpdateManager.Client.ClientConfigurationData data in lstDatas)
                {
                    list.Add(ToConfigurationData(data));
                }
            }
            return result;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Field-by-field copy from the client type to the kiosk type; a field added to either type
        /// has to be added here by hand.
        /// </summary>
        private static ConfigurationData ToConfigurationData(Brarito.UpdateManager.Client.ClientConfigurationData data)
        {
            return new ConfigurationData()
            {
                CategoryID = data.CategoryID,
                CategoryName = data.CategoryName,
                SettingName = data.SettingName,
                SettingDataType = data.SettingDataType,
                DefaultTypeName = data.DefaultTypeName,
                DefaultTypeRank = data.DefaultTypeRank,
                DefaultTypeDataType = data.DefaultTypeDataType,
                DefaultTypeKey = data.DefaultTypeKey,
                DefaultTypeValue = data.DefaultTypeValue,
                Value = data.Value,
                EffectiveTime = data.EffectiveTime,
                ExpireTime = data.ExpireTime
            };
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Private instance constructor for the singleon
        /// </summary>
        private ConfigurationService()
        {
        }
        #endregion
    }
}
