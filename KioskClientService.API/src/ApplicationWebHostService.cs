/*
 * Runs the web host as a Windows service and reports its lifecycle through the analytics service.
 * OnStarting records the start time. OnStarted resolves IAnalyticsService from the host, purges
 * old analytics and reports the starting and started events. It then resends in the background any
 * stopping and stopped events saved during the previous shutdown. On stop the events are only
 * saved, for the next start to send. Each hook catches and logs its own exceptions, so the base
 * lifecycle call after it still runs.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.WindowsServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Models;
using KioskClientService.API.Services.Analytics;
using KioskClientService.API.Services.Analytics.KioskDataService;

namespace KioskClientService.API
{
    public class ApplicationWebHostService : WebHostService
    {
        #region Fields

        /// <summary>
        /// The service provider of this host supplies the analytics service in OnStarted.
        /// </summary>
        private readonly IWebHost _host;
        private readonly ILogger<ApplicationWebHostService> _logger;
        private IAnalyticsService _analytics;
        /// <summary>
        /// Set in OnStarting and sent as the ServiceStarting event time once analytics is available
        /// in OnStarted.
        /// </summary>
        private DateTime _onStartingTime;

        #endregion /Fields

        #region Constructors

        public ApplicationWebHostService(IWebHost host, ILogger<ApplicationWebHostService> logger) : base(host)
        {
            this._host = host;
            _logger = logger;
        }

        #endregion /Constructors

        #region WebHostService Methods

        protected override void OnStarting(string[] args)
        {
            _logger?.LogInfoWithSource("service starting");
            // The time is captured here because analytics is not resolved until OnStarted, so the
            // starting event is reported later with this earlier timestamp.
            _onStartingTime = DateTime.Now;
            base.OnStarting(args);
        }

        protected override void OnStarted()
        {
            _logger?.LogInfoWithSource("service started");

            try
            {
                // GetService returns null when the service is not registered, and the
                // null-conditional calls on the next three lines then do nothing.
                _analytics = _host.Services.GetService<IAnalyticsService>();
                // Passes a 30-day age limit to the purge before any new events are recorded.
                _analytics?.PurgeOldAnalytics(TimeSpan.FromDays(30));
                _analytics?.ServiceEvent(KioskClientEvent.ServiceStarting, _onStartingTime);
                _analytics?.ServiceEvent(KioskClientEvent.ServiceStarted);
                // Started without awaiting, so startup finishes without waiting for the saved
                // events to be sent.
                Task.Run(async () => {await SendSavedServiceEvents();});
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource($"an unhandled exception occurred. {ex}");
            }

            base.OnStarted();
        }

        protected override void OnStopping()
        {
            _logger?.LogInfoWithSource("service stopping");

            try
            {
                // Only saved here; the next OnStarted loads this event and sends it.
                _analytics.SaveServiceEvent(new ServiceEvent { EventType = KioskClientEvent.ServiceStopping });
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource($"an unhandled exception occurred. {ex}");
            }

            base.OnStopping();
        }

        protected override void OnStopped()
        {
            _logger?.LogInfoWithSource("service stopped");

            try
            {
                // Saved after the stopping event, so both can be pending for the next start.
                _analytics.SaveServiceEvent(new ServiceEvent { EventType = KioskClientEvent.ServiceStopped });
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource($"an unhandled exception occurred. {ex}");
            }

            base.OnStopped();
        }

        /// <summary>
        /// Sends possible saved service events such ServiceStopping and Stopped since
        /// they were not send previously when the service was stopped
        /// </summary>
        private async Task SendSavedServiceEvents()
        {
            // Each event type is looked up separately and sent with its saved time, stopping
            // before stopped; a null result means nothing was saved for that type.
            var serviceStoppingEvent = _analytics.LoadServiceEvent(KioskClientEvent.ServiceStopping); 
            if (serviceStoppingEvent != null)
            {
                await _analytics.ServiceEvent(serviceStoppingEvent.EventType, serviceStoppingEvent.EventTime);
            }

            var serviceStoppedEvent = _analytics.LoadServiceEvent(KioskClientEvent.ServiceStopped);
            if (serviceStoppedEvent != null)
            {
                await _analytics.ServiceEvent(serviceStoppedEvent.EventType, serviceStoppedEvent.EventTime);
            }

            // Reached only after both sends complete; if a send throws, the purge is skipped and
            // the saved events remain.
            _analytics.PurgeServiceEvents();
        }

        #endregion /WebHostService Methods

    }
}
