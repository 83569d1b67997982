using System.Collections.Generic;
using Brarito.Core;

namespace Brarito.KioskEngine.ComponentModel
{
    public static class KernelServiceExtensions
    {
        /// <summary>
        /// The items as a Lua array of the running kernel (1, 2, ...); null without a kernel or items.
        /// </summary>
        public static object ToLuaTable<T>(this IEnumerable<T> items)
        {
            return ServiceLocator.Instance.GetService<IKernelService>()?.ToLuaTable(items);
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
