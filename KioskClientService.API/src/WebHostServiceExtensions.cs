/*
 * Runs a built web host as a Windows service by wrapping it in ApplicationWebHostService with a
 * logger taken from the host's container.
 */
using System.ServiceProcess;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API
{
    public static class WebHostServiceExtensions
    {
        public static void RunAsDeviceServiceService(this IWebHost host)
        {
            using (host.Services.CreateScope())
            {
                var logger = host.Services.GetRequiredService<ILogger<ApplicationWebHostService>>();
                var serviceToRun = new ApplicationWebHostService(host, logger);
                // ServiceBase.Run blocks until the service stops, so the scope stays open for the
                // whole service lifetime.
                ServiceBase.Run(serviceToRun);
            }
        }
    }
}
