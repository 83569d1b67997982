/*
 * Declares operations keyed by a dual kiosk id, namely refresh and title updates, plus a stock
 * lookup for title ids that takes no kiosk id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Dual
{
    public interface IDualService
    {
        Task<RefreshResponse> Refresh(long dualKioskId);
        Task<UpdateTitlesResponse> UpdateTitles(long dualKioskId, IEnumerable<long> titleIds);
        Task<InStockInOtherResponse> InStockInOther(IEnumerable<long> titleIds);
    }
}
