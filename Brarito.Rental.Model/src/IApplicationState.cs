/*
 * Shared kiosk state. Accessibility, standalone and carousel-reload flags are settable, while ABE
 * and maintenance mode are read-only here. It also holds the current browse product list and a set
 * of maintenance-mode reasons, added per source and code and removed either per source and code or
 * for a whole source.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model
{
    public interface IApplicationState
    {
        bool IsADAAccessible { get; set; }

        bool IsABEOn { get; }

        bool IsStandAlone { get; set; }

        bool NeedToReloadCarousel { get; set; }

        List<IKioskProduct> BrowseProducts { get; set; }

        bool IsInMaintenanceMode { get; }

        bool HasMinutesInMaintenanceModeSource { get; }

        List<IMaintenanceModeReason> GetMaintenanceModeReasons();

        void AddMaintenanceModeReason(MaintenanceModeSource source, string code);

        void RemoveMaintenanceModeReason(MaintenanceModeSource source, string code);

        void RemoveMaintenanceModeReason(MaintenanceModeSource source);
    }
}
