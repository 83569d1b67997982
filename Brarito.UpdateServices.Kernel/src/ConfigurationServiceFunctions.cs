/*
 * Exposes configuration lookups to Lua scripts as kernel functions: one returns a setting with its
 * data type in a result table, one returns the bare value, and one lists the settings of a
 * category that are currently in force. Each function resolves IConfigurationService through the
 * service locator on every call and returns null when it is not registered. Tables are created
 * through IKernelService so that Lua can use them.
 */
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
namespace Brarito.UpdateServices.Kernel
{
    public static class ConfigurationServiceFunctions
    {
        /// <summary>
        /// Builds the result table from a fresh error list, then overwrites success with the lookup
        /// outcome, so success reflects only TryGetConfigurationData. On failure datatype is never
        /// set, so Lua reads it as nil.
        /// </summary>
        [KernelFunction(Name = "kernel.config_getsettingdata")]
        internal static LuaTable ConfigGetResultTable(string configFile, string categoryName, string settingName)
        {
            IConfigurationService service = ServiceLocator.Instance.GetService<IConfigurationService>();
            if (service == null)
                return null;
            LuaTable table = CreateResultTable(new ErrorList());
            ConfigurationData configurationData;
            if (service.TryGetConfigurationData(configFile, categoryName, settingName, out configurationData))
            {
                table["value"] = configurationData.Value;
                table["success"] = true;
                table["datatype"] = configurationData.SettingDataType;
            }
            else
            {
                table["value"] = null;
                table["success"] = false;
            }
            return table;
        }

        /// <summary>
        /// Returns null both when the service is missing and when the lookup fails, so a Lua caller
        /// gets nil in either case and cannot tell the two apart.
        /// </summary>
        [KernelFunction(Name = "kernel.config_getvalue")]
        internal static object ConfigGetValue(string configFile, string categoryName, string settingName)
        {
            IConfigurationService service = ServiceLocator.Instance.GetService<IConfigurationService>();
            if (service == null)
                return null;
            object dataObject;
            if (service.TryGetObject(configFile, categoryName, settingName, out dataObject))
                return dataObject;
            return null;
        }

        /// <summary>
        /// Returns null when the service is missing or no setting names come back. Otherwise each
        /// entry is keyed by the setting's 1-based position in the name list.
        /// </summary>
        [KernelFunction(Name = "kernel.config_getvalidconfigdata")]
        internal static LuaTable ConfigGetTable(string configFile, string categoryName)
        {
            IConfigurationService service = ServiceLocator.Instance.GetService<IConfigurationService>();
            if (service == null)
                return null;
            IKernelService kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            LuaTable table = (LuaTable)kernelService.NewTable();
            List<string> settingNames;
            service.GetSettingNames(configFile, categoryName, out settingNames);
            if (settingNames == null)
                return null;
            
            for (var index = 0; index < settingNames.Count; index++)
            {
                ConfigurationData configurationData;
                if (service.TryGetConfigurationData(configFile, categoryName, settingNames[index], out configurationData))
                {
                    // Only settings whose effective time has arrived and whose expire time has not
                    // passed are kept. A setting expiring exactly now is still included.
                    if (configurationData.EffectiveTime <= System.DateTime.Now)
                    {
                        if (configurationData != null && configurationData.ExpireTime < System.DateTime.Now)
                            continue;
                        LuaTable configTable = (LuaTable) kernelService.NewTable();
                        configTable["category_name"] = configurationData.CategoryName;
                        configTable["setting_name"] = configurationData.SettingName;
                        configTable["value"] = configurationData.Value;
                        // Skipped settings leave gaps. With names a, b and c where b has expired,
                        // the table holds keys 1 and 3, so ipairs stops after the first entry
                        // while pairs sees both.
                        table[index + 1] = configTable;
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Error entries are keyed by code, so two errors with the same code keep only the last
        /// description.
        /// </summary>
        private static LuaTable CreateResultTable(ErrorList errors)
        {
            IKernelService kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            LuaTable table = (LuaTable) kernelService.NewTable();
            table["success"] = !errors.ContainsError();
            LuaTable resultTable = (LuaTable) kernelService.NewTable();
            foreach (Error error in errors)
                resultTable[error.Code] = error.Description;
            table["errors"] = resultTable;
            return table;
        }
    }
}
