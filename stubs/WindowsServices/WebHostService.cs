// Stands in for Microsoft.AspNetCore.Hosting.WindowsServices.WebHostService: runs a web host as a
// service, with hooks before and after start and stop.
using System.ServiceProcess;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Microsoft.AspNetCore.Hosting.WindowsServices
{
    /// <summary>
    /// Runs the web host as the service between the OnStarting and OnStarted hooks, and stops the
    /// service when the host stops other than through OnStop.
    /// </summary>
    public class WebHostService : ServiceBase
    {
        private readonly IWebHost _host;
        private bool _stopRequestedByWindows;

        public WebHostService(IWebHost host)
        {
            _host = host;
        }

        protected sealed override void OnStart(string[] args)
        {
            OnStarting(args);

            _host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopped.Register(() =>
            {
                if (!_stopRequestedByWindows)
                {
                    Stop();
                }
            });

            _host.Start();

            OnStarted();
        }

        protected sealed override void OnStop()
        {
            _stopRequestedByWindows = true;
            OnStopping();
            try
            {
                _host.StopAsync().GetAwaiter().GetResult();
            }
            finally
            {
                _host.Dispose();
                OnStopped();
            }
        }

        protected virtual void OnStarting(string[] args)
        {
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopping()
        {
        }

        protected virtual void OnStopped()
        {
        }
    }
}
