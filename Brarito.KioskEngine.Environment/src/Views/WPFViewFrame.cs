using System;
using System.IO;
using System.Reflection;
using Brarito.Core;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The WPF views of the engine's plug-in assemblies.
    /// </summary>
    public static class WPFViewFrame
    {
        /// <summary>
        /// Loads the plug-in assembly of that file name beside the engine, so that the view service finds its
        /// view definitions the next time it reads them (after ClearCache); a missing file is logged and skipped.
        /// </summary>
        public static void CacheWPFViewFrames(string assemblyFileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFileName);
            if (!File.Exists(path))
            {
                LogHelper.Instance.Log("WPFViewFrame.CacheWPFViewFrames: no assembly {0}", assemblyFileName);
                return;
            }
            Assembly.LoadFrom(path);
        }
    }
}
