using System;
using System.IO;
using KioskClientService.API.Services;
using Microsoft.Extensions.Configuration;

namespace KioskClientService.API
{
    /// <summary>
    /// The kiosk id comes from the "KioskId" setting and the data path from AppSettings.DataFilePath
    /// (relative to the service binary).
    /// </summary>
    public class StoreService : IStoreService
    {
        public StoreService(IConfiguration configuration, IApplicationSettings applicationSettings)
        {
            KioskId = configuration.GetValue<long>("KioskId");
            DataPath = WithSeparator(Path.GetFullPath(applicationSettings.AppSettings.DataFilePath, AppContext.BaseDirectory));
            RunningPath = WithSeparator(AppContext.BaseDirectory);
        }

        public long KioskId { get; }

        public string DataPath { get; }

        public string RunningPath { get; }

        private static string WithSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar) ? path : path + Path.DirectorySeparatorChar;
        }
    }
}
