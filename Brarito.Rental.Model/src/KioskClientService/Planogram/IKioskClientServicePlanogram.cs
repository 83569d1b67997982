/*
 * Planogram calls: list the active planograms, read and save the selected one, and sync,
 * optionally forcing a refresh, with a bool result.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Planogram
{
    public interface IKioskClientServicePlanogram
    {
        List<Model.Planogram.Planogram> GetActivePlanograms();

        Model.Planogram.Planogram GetSelectedPlanogram();

        void SaveSelectedPlanogram(Model.Planogram.Planogram planogram);

        bool SyncPlanograms(bool forceRefresh);
    }
}
