/*
 * Answers two maintenance queries for scripts: the current safety tip, and whether any active
 * planogram exists. The safety tip is null when the field maintenance service is missing.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Planogram;
using System.Collections.Generic;

namespace Brarito.Rental.Kernel
{
    public static class FieldMaintenanceFunctions
    {
        [KernelFunction(Name = "kernel.fieldmaintenancegetcurrentsafetytip")]
        internal static string GetCurrentSafetyTip()
        {
            var fieldMaintenanceService = ServiceLocator.Instance.GetService<IFieldMaintenanceService>();
            return fieldMaintenanceService?.GetCurrentSafetyTip();
        }

        [KernelFunction(Name = "kernel.planogramsexist")]
        internal static bool PlanogramsExist()
        {
            var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();
            List<Planogram> planograms = kioskClientService?.Planogram?.GetActivePlanograms();
            // True only for a non-null list with at least one entry. A missing service, planogram
            // source or list all give false.
            return planograms != null && planograms.Count > 0;
        }
    }
}
