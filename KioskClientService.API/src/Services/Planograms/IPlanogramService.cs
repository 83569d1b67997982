/*
 * Declares planogram management: list active or valid planograms, read and save the selected one,
 * sync planograms, and run refresh or file-sync steps that act only when needed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Planograms
{
    public interface IPlanogramService
    {
        List<Planogram> GetActivePlanograms(string filenameSearch = "*");
        List<Planogram> GetValidPlanograms(string filenameSearch = "*");

        Task<Planogram> GetSelectedPlanogram();

        Task<SavePlanogramInfoResponse> SaveSelectedPlanogram(string planogramName);

        /// <summary>
        /// forceDownload defaults to false, so a caller has to opt in to a forced download.
        /// </summary>
        Task<SyncPlanogramsResponse> SyncPlanograms(bool forceDownload = false);
        Task RefreshIfNeeded();

        Task SyncFilesIfNeeded(int retryCount = 0);
    }
}
