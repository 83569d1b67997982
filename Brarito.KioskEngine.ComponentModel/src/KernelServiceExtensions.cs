using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Lua;

namespace Brarito.KioskEngine.ComponentModel
{
    public static class KernelServiceExtensions
    {
        /// <summary>
        /// The items as a Lua array of the running kernel (1, 2, ...), name/value sets among them as tables; null
        /// without a kernel or items.
        /// </summary>
        public static LuaTable ToLuaTable<T>(this IEnumerable<T> items)
        {
            return (LuaTable)ServiceLocator.Instance.GetService<IKernelService>()?.ToLuaTable(items?.Select(item => item is IDictionary<string, object> entries ? entries.ToLuaTable() : (object)item));
        }

        public static LuaTable ToLuaTable(this IEnumerable items)
        {
            return items == null ? null : items.Cast<object>().ToLuaTable();
        }

        /// <summary>
        /// The entries as a Lua table keyed by their names (inner name/value sets as tables); null without a
        /// kernel or entries.
        /// </summary>
        public static LuaTable ToLuaTable(this IDictionary<string, object> entries)
        {
            var table = entries == null ? null : (LuaTable)ServiceLocator.Instance.GetService<IKernelService>()?.NewTable();
            if (table != null)
            {
                foreach (var entry in entries)
                    table[entry.Key] = entry.Value is IDictionary<string, object> inner ? inner.ToLuaTable() : entry.Value;
            }
            return table;
        }
    }
}

namespace Brarito.KioskEngine.ComponentModel
{
    public static class ResourceBundleServiceExtensions
    {
        /// <summary>
        /// The active bundle's manifest, for callers that take it as an out value.
        /// </summary>
        public static void GetManifest(this IResourceBundleService resourceBundleService, out Brarito.REDS.Framework.IManifestInfo manifestInfo)
        {
            manifestInfo = null;
            resourceBundleService.GetManifest(ref manifestInfo);
        }
    }
}

namespace Brarito.KioskEngine.ComponentModel
{
    public static class RemoteServiceResultExtensions
    {
        /// <summary>
        /// The result as a Lua table for a script's callback: success, errors (a list of
        /// { code, description, details }) and each of its named values.
        /// </summary>
        public static Brarito.Lua.LuaTable AsTable(this KioskServices.IRemoteServiceResult result)
        {
            return AsTable(result, false);
        }

        /// <summary>
        /// As AsTable, with the named values that are themselves name/value sets or lists given as
        /// Lua tables too.
        /// </summary>
        public static Brarito.Lua.LuaTable AsTableExtended(this KioskServices.IRemoteServiceResult result)
        {
            return AsTable(result, true);
        }

        private static Brarito.Lua.LuaTable AsTable(KioskServices.IRemoteServiceResult result, bool extended)
        {
            if (result == null)
                return null;
            var table = new Dictionary<string, object>();
            foreach (var property in result.Properties)
                table[property.Key] = extended ? ToLuaValue(property.Value) : property.Value;
            table["success"] = result.Success;
            table["errors"] = result.Errors.Select(e => (object)new Dictionary<string, object> { ["code"] = e.Code, ["description"] = e.Description, ["details"] = e.Details }.ToLuaTable()).ToLuaTable();
            return table.ToLuaTable();
        }

        private static object ToLuaValue(object value)
        {
            if (value is IDictionary<string, object> entries)
                return entries.ToDictionary(e => e.Key, e => ToLuaValue(e.Value)).ToLuaTable();
            if (value is IEnumerable items && !(value is string) && !(value is Brarito.Lua.LuaTable))
                return items.Cast<object>().Select(ToLuaValue).ToLuaTable();
            return value;
        }
    }
}
