using Coravel.Invocable;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Planograms
{
    /// <summary>
    /// This job asks the planogram service to synchronize and download plangorams if a sync hasn't occurred in a while.
    /// </summary>
    public class SyncPlanogramsJob : IInvocable
    {

        private ILogger<SyncPlanogramsJob> _logger;
        private readonly IPlanogramService _planogramService;
        private readonly Configuration.IKioskConfiguration _kioskConfiguration;

        public SyncPlanogramsJob(ILogger<SyncPlanogramsJob> logger, IPlanogramService planogramService, Configuration.IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _logger                       = logger;
            _planogramService             = planogramService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }


        /// <summary>
        /// Start the job if the values are no longer valid
        /// </summary>
        /// <returns></returns>
        public async Task Invoke()
        {
            // Checked on every run, so toggling the setting takes effect without restarting the
            // scheduler.
            if (!_kioskConfiguration.KioskClientDefault.PlanogramSyncEnabled)
            {
                _logger.LogInfoWithSource($"Planogram sync is not enabled", nameof(Invoke));
                return;
            }

            _logger.LogInfoWithSource($"Invoking sync planograms Job to see if updates are needed", nameof(Invoke));
            // Whether a sync actually happens is decided by RefreshIfNeeded, so running this often
            // is cheap.
            await _planogramService.RefreshIfNeeded();

            _logger.LogInfoWithSource($"Finished", nameof(Invoke));
        }
    }
}
