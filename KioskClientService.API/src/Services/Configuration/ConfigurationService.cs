/*
 * Adapts the ConfigurationClient singleton to IConfigurationService, so every instance of this
 * service reads and changes the same registered configuration files. Initialize hands the client a
 * logger and the update manager address and port from application settings. Add, Remove, RemoveAll
 * and CheckForUpdates then act on that shared client and turn exceptions into failed
 * ServiceResults tagged with a source name. The lookup methods pass straight through and let
 * exceptions propagate. GetSettingValue and TryGetTimeSpanRangeValue build on the raw lookups to
 * supply defaults and to parse hour:minute ranges.
 */
using KioskClientService.API.App;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Configuration
{
    public class ConfigurationService : IConfigurationService
    {
        ILogger<ConfigurationService> _logger = null;
        IApplicationSettings _applicationSettings = null;
        public ConfigurationService(ILogger<ConfigurationService> logger, IApplicationSettings applicationSettings)
        {
            _logger = logger;
            _applicationSettings = applicationSettings;
        }

        public ServiceResult Initialize()
        {
            try
            {
                // Any exception here, including one from a null AppSettings, is reported as a
                // failed result rather than thrown.
                ConfigurationClient.Instance.Initialize(
                    _logger,
                    _applicationSettings.AppSettings.UpdateManagerAddress,
                    _applicationSettings.AppSettings.UpdateManagerPort);

                return new ServiceResult(true);

            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "ConfigurationService.Initialize");
            }
        }

        public ServiceResult Add(string key, string filepath, string defaultCategory)
        {
            try
            {
                ConfigurationClient.Instance.Add(key, filepath, defaultCategory);
                return new ServiceResult(true);

            }
            catch (Exception ex)
            {
                // An exception whose message begins with this text is treated as a successful add,
                // and any other becomes a failure tagged ConfigurationService.Add2. The test is on
                // message text, so a differently worded message falls through to the failure
                // branch.
                if (ex.Message.StartsWith("Index (zero based)"))
                {
                    return new ServiceResult(true);
                }
                else
                {
                    return new ServiceResult(ex, "ConfigurationService.Add2");
                }
            }
        }

        public ServiceResult Remove(string key)
        {
            try
            {
                ConfigurationClient.Instance.Remove(key);
                return new ServiceResult(true);

            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "ConfigurationService.Remove");
            }
        }

        public ServiceResult RemoveAll()
        {
            try
            {
                ConfigurationClient.Instance.RemoveAll();
                return new ServiceResult(true);

            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "ConfigurationService.RemoveAll");
            }
        }

        public List<ConfigurationClientItem> GetItems()
        {
            // Builds new items carrying only the six listed properties, so callers cannot change
            // the client's own items and any other state on them is left out. A null list from the
            // client would throw here, since nothing is caught.
            List<ConfigurationClientItem> list = ConfigurationClient.Instance.GetItems();
            List<ConfigurationClientItem> listNoLogger = new List<ConfigurationClientItem>();
            foreach (var item in list)
            {
                listNoLogger.Add(new ConfigurationClientItem
                {
                    Key = item.Key,
                    DefaultCategory = item.DefaultCategory,
                    CheckTime = item.CheckTime,
                    FilePath = item.FilePath,
                    HasCanActivate = item.HasCanActivate,
                    HasActivateAction = item.HasActivateAction
                });
            }

            return listNoLogger;
        }

        public ServiceResult Start()
        {
            // Start and Stop do no work and always report success.
            try
            {
                return new ServiceResult(true);
            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "ConfigurationService.Start");
            }
        }

        public ServiceResult Stop()
        {
            try
            {
                return new ServiceResult(true);
            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "ConfigurationService.Stop");
            }
        }

        public ServiceResult CheckForUpdates(out Dictionary<string, string> dict)
        {
            // Assigned before the call so the out parameter is null, not stale, when
            // CheckAllForUpdates throws.
            dict = null;
            try
            {
                dict = ConfigurationClient.Instance.CheckAllForUpdates();
                
                return new ServiceResult(true);
            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "ConfigurationService.CheckForUpdates");
            }
        }

        /// <summary>
        /// This and the following pass-through lookups have no try/catch, so exceptions from the
        /// client reach the caller.
        /// </summary>
        public bool GetCategoryNames(string key, out List<string> list)
        {
            return ConfigurationClient.Instance.GetCategoryNames(key, out list);
        }

        public bool GetSettingNames(string key, out List<string> list)
        {
            return ConfigurationClient.Instance.GetSettingNames(key, out list);
        }

        public bool GetSettingNames(string key, string category, out List<string> list)
        {
            return ConfigurationClient.Instance.GetSettingNames(key, category, out list);
        }

        public bool TryGetValue<T>(string key, string category, string setting, out T value)
        {
      

            return ConfigurationClient.Instance.TryGetValue(key, category, setting, out value);
        }

        public T GetSettingValue<T>(string configFile, string categoryName, string settingName, T defaultValue)
        {
            // Example: when TryGetValue returns false, GetSettingValue(file, category, "Timeout",
            // 30) returns 30; when it returns true, the stored value is returned even if it equals
            // default(T).
            T outvalue = defaultValue;

            var good = TryGetValue(configFile, categoryName, settingName, out outvalue);
          
            //Handling defaultValue separately in case the value in settings file is incorrect.
            if (good == false)
            {
                // The out argument above has already replaced the initial default with whatever
                // the client assigned, so this reset is what makes a failed lookup return
                // defaultValue.
                outvalue = defaultValue;
            }

            return outvalue;
        }


        public bool TryGetTimeSpanRangeValue(string key, string category, string setting, out TimeSpan? startTime, out TimeSpan? endTime)
        {

            startTime = null;
            endTime = null;
            string value = null;
            var fRet = false;

            // A missing setting returns false with both outputs null and logs nothing; only a
            // found but unusable value is logged.
            if(ConfigurationClient.Instance.TryGetValue(key, category, setting, out value))   
            {
                // Example: "8:30-17:00" splits into two parts, which the invariant h:mm pattern
                // parses to 08:30 and 17:00, and the method returns true. "9:00" alone gives one
                // part, and a value with seconds or extra dashes fails the parse or the length
                // check.
                var values = value.Split("-");

                // The format is 24 HH:mm
                if ((values.Length == 2) &&
                 TimeSpan.TryParseExact(values[0], @"h\:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                   System.Globalization.TimeSpanStyles.None, out TimeSpan startRange) &&
                 TimeSpan.TryParseExact(values[1], @"h\:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                   System.Globalization.TimeSpanStyles.None, out TimeSpan endRange) )
                {

                    // Equal times pass, giving an empty range; a reversed range such as
                    // "18:00-6:00" is rejected rather than read as crossing midnight.
                    if (startRange <= endRange)
                    {
                        startTime = startRange;
                        endTime = endRange;
                        fRet = true;
                    }
                    else
                    {
                        _logger.LogError("Error in ConfigurationService.TryGetTimeSpanRangeValue: end time is less than start time : " + value + " for key: " + key + ", category: " + category + ", setting: " + setting);
                    }
                }
                // Reached both when parsing fails and when the range is reversed, so a reversed
                // range logs two errors.
                if( !fRet )
                {
                    _logger.LogError("Error in ConfigurationService.TryGetTimeSpanRangeValue: invalid time span range value : " + value + " for key: " + key + ", category: " + category + ", setting: " + setting);
                }
            }
            return fRet;
        }

        public bool TryGetValue<T>(string key, string setting, out T value)
        {
            return ConfigurationClient.Instance.TryGetValue(key, setting, out value);
        }

        public bool TryGetObject(string key, string category, string setting, out object value)
        {
            return ConfigurationClient.Instance.TryGetObject(key, category, setting, out value);
        }

        public bool TryGetObject(string key, string setting, out object value)
        {
            return ConfigurationClient.Instance.TryGetObject(key, setting, out value);
        }

        public bool TryGetConfigurationData(string key, string category, string setting, out ClientConfigurationData value)
        {
            // value stays null when the client reports not found, whatever the client put in its
            // out argument.
            value = null;
            ClientConfigurationData foundData;
            var found = ConfigurationClient.Instance.TryGetConfigurationData(key, category, setting, out foundData);

            if (found)
            {
                value = foundData;
            }

            return found;
        }

        public bool TryGetConfigurationData(string key, string setting, out ClientConfigurationData value)
        {
            value = null;
            ClientConfigurationData foundData;
            var found = ConfigurationClient.Instance.TryGetConfigurationData(key, setting, out foundData);

            if (found)
            {
                value = foundData;
            }

            return found;
        }

        public bool GetAllConfigurationData(string key, out List<ClientConfigurationData> list)
        {
            // The list is always non-null and is empty when nothing is found; it is a separate
            // list, so adding or removing entries does not touch the client's list.
            list = new List<ClientConfigurationData>();

            List<ClientConfigurationData> data;
            var found = ConfigurationClient.Instance.GetAllConfigurationData(key, out data);

            if (found)
            {
                foreach (var item in data)
                {
                    list.Add(item);
                }
            }

            return found;
        }

        public bool GetAllConfigurationData(string key, string category, string setting, out List<ClientConfigurationData> list)
        {
            // Same copying rule as the key-only overload, narrowed to one category and setting.
            list = new List<ClientConfigurationData>();

            List<ClientConfigurationData> data;
            var found = ConfigurationClient.Instance.GetAllConfigurationData(key, category, setting, out data);

            if (found)
            {
                foreach (var item in data)
                {
                    list.Add(item);
                }
            }

            return found;
        }

        public bool GetAllConfigurationData(string key, string setting, out List<ClientConfigurationData> list)
        {
            // Same copying rule, narrowed to one setting without a category.
            list = new List<ClientConfigurationData>();

            List<ClientConfigurationData> data;
            var found = ConfigurationClient.Instance.GetAllConfigurationData(key, setting, out data);

            if (found)
            {
                foreach (var item in data)
                {
                    list.Add(item);
                }
            }

            return found;
        }
    }
}
