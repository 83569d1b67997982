using System;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Serilog;

namespace KioskClientService.API
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

            CreateWebHostBuilder(args).Build().RunAsDeviceServiceService();
        }

        /// <summary>
        /// The service answers on http://localhost:9001 and reads appsettings.json beside its binary.
        /// Controllers and middleware read request bodies synchronously, as ASP.NET Core 2.2 allowed.
        /// </summary>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args)
        {
            return WebHost.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .UseUrls("http://localhost:9001")
                .ConfigureKestrel(options => options.AllowSynchronousIO = true)
                .UseStartup<Startup>();
        }
    }
}
