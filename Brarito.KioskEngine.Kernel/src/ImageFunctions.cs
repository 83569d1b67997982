/*
 * Lets Lua scripts register bitmaps from the application data cache, derive thumbnails and trim
 * the bitmap cache, using services fetched from the service locator on each call. Registration and
 * thumbnail creation throw a SystemException when a required service is not registered, whereas
 * trimming returns 0 in that case.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using System;

namespace Brarito.KioskEngine.Kernel
{
    internal static class ImageFunctions
    {
        [KernelFunction(Name = "kernel.registerimagefromcache")]
        internal static bool RegisterImageFromCache(string name, string cacheName)
        {
            var dataCacheService = ServiceLocator.Instance.GetService<IDataCacheService>();
            if (dataCacheService == null)
            {
                throw new SystemException("IDataCacheService is not registered.");
            }

            var bitmapCacheService = ServiceLocator.Instance.GetService<IBitmapCacheService>();
            if (bitmapCacheService == null)
            {
                throw new SystemException("IBitmapCacheService is not registered.");
            }

            // Only register it once.
            if (bitmapCacheService.GetImage(name) != null) return true;

            // Attempt to load the image from cache.
            var content = dataCacheService.GetContent(DataCacheType.Application, cacheName);
            // Missing cache content is logged and reported as false; true comes back only when
            // RegisterImage yields a non-null result, or earlier when the name was already
            // registered.
            if (content == null)
            {
                LogHelper.Instance.Log("*** IDataCacheService was not able to read any data for: '{0}'", cacheName);
                return false;
            }

            // Register the image.
            return bitmapCacheService.RegisterImage(name, content) != null;
        }

        [KernelFunction(Name = "kernel.createthumbnail")]
        internal static void CreateThumbnail(string name, string thumbName, int width, int height)
        {
            var bitmapCacheService = ServiceLocator.Instance.GetService<IBitmapCacheService>();
            if (bitmapCacheService == null)
            {
                throw new SystemException("IBitmapCacheService is not registered.");
            }

            // The bitmap service check comes first, so an absent service throws even for empty
            // names; otherwise empty names return without doing anything.
            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(thumbName)) return;

            if (!name.StartsWith("cache:"))
            {
                var resourceSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
                resourceSvc.GetBitmap(name);
            }
            else
            {
                // Strips the six-character "cache:" prefix, e.g. "cache:logo" becomes "logo";
                // names without it are first requested from the resource bundle.
                name = name.Substring(6);
            }
            
            bitmapCacheService.RegisterThumbnailImage(name, thumbName, width, height);
        }

        [KernelFunction(Name = "kernel.trimbitmapcache")]
        internal static int TrimBitmapCache(int maximumItems)
        {
            var bitmapCacheService = ServiceLocator.Instance.GetService<IBitmapCacheService>();
            return bitmapCacheService?.TrimCache(maximumItems) ?? 0;
        }
    }
}
