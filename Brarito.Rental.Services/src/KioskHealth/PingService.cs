/*
 * Periodically sends a health ping from the kiosk to the update client service when the kiosk
 * health configuration enables it. The constructor starts a timer whose first tick falls at a
 * random point within one interval. Each tick pauses the timer, starts SendPing if enabled, and
 * re-arms the timer with the interval read again from configuration. SendPing can also be called
 * directly and always returns a response, whose status shows when no ping was sent.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Model.KioskHealth;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.KioskHealth
{
    public class PingService : IPingService
    {
        /// <summary>
        /// Read from configuration on every access, so a change applies on the next tick without
        /// restarting.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return Brarito.Rental.Services.Configuration.Configuration.Instance.Current.KioskHealth.PingServiceEnabled;
            }
        }
        /// <summary>
        /// Milliseconds; also read fresh on each access, so each re-arm of the timer uses the
        /// current value.
        /// </summary>
        public int PingInterval
        {
            get
            {
                int pingInterval = Brarito.Rental.Services.Configuration.Configuration.Instance.Current.KioskHealth.PingInterval;
                return pingInterval;
            }
        }

        private System.Threading.Timer _pingTimer;

        public PingService()
        {
            this.StartTimer();
        }

        public async Task<Brarito.Rental.Model.UpdateClientService.KioskHealth.PingResponse> SendPing()
        {
            // Defaults to 500 and failure. Callers get this when pinging is enabled but the update
            // client service or its KioskHealth is unavailable.
            var response = new Brarito.Rental.Model.UpdateClientService.KioskHealth.PingResponse();
            response.StatusCode = 500;
            response.Success = false;

            if (Enabled)
            {
                var service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.UpdateClientService.IUpdateClientService>();
                var kioskHealth = service?.KioskHealth;
                if (kioskHealth != null)
                {
                    var storeManager = Brarito.Core.ServiceLocator.Instance.GetService<IStoreManager>();
                    // Becomes 0 when no store manager is registered.
                    var kioskId = (int)(storeManager?.KioskId ?? 0);
                    var kioskSettings = Brarito.Core.ServiceLocator.Instance.GetService<IResourceBundleService>();
                    var request = new Brarito.Rental.Services.UpdateClientService.KioskHealth.PingRequest();
                    request.AppName = "KioskEngine";
                    request.KioskId = kioskId;
                    request.MessageId = Guid.NewGuid();
                    // Both dates use the sortable "s" format, which carries no time-zone offset,
                    // so UTC and local time go in separate fields.
                    request.UTCDate = DateTime.UtcNow.ToString("s");
                    request.LocalDate = DateTime.Now.ToString("s");
                    response = await kioskHealth.SendPing(request);
                }
            }
            else
            {
                response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;
                response.Success = false;
                response.Errors.Add(new Brarito.Rental.Model.Error
                {
                    Code = HttpStatusCode.ServiceUnavailable.ToString(),
                    Message = "Ping Service is not enabled."
                });
            }

            return response;
        }

        private void StartTimer()
        {
            LogHelper.Instance.Log($"Starting PingService timer with interval {this.PingInterval}");

            // A repeated call leaves the existing timer running; the log line above still runs.
            if(_pingTimer != null)
            {
                return;
            }

            Random r = new Random();
            // The first due time is random in [0, PingInterval), so the first ping lands somewhere
            // within one interval rather than at its end.
            _pingTimer = new Timer(o =>
            {
                try
                {                    
                    // Pauses the timer so ticks cannot overlap while this one runs.
                    _pingTimer?.Change(-1, -1);
                    if (Enabled)
                    {
                       // The returned task is not awaited. The finally block therefore re-arms the
                       // timer once SendPing reaches its first await, not when the ping completes.
                       this.SendPing();
                    }  
                }  
                finally
                {
                    // Re-arms even if the code above throws, using the interval as it is
                    // configured now.
                    _pingTimer?.Change(PingInterval, PingInterval);             
                }
              },
              null,
              r.Next(0, PingInterval),
              PingInterval);
        }
    }
}
