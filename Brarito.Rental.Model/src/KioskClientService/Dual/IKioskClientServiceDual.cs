/*
 * Declares the calls for stock at the dual kiosk. The parameterless Refresh, LoadInStockInOther
 * and UpdateTitles return nothing. Their overloads take the dual kiosk id or title ids and return
 * typed responses, each in a blocking and a Task form. IsInStockInOther answers for one title.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Dual
{
    /// <summary>
    /// Stock shared with the kiosk paired with this one at the same store.
    /// </summary>
    public interface IKioskClientServiceDual
    {
        void Refresh();

        void LoadInStockInOther();

        void UpdateTitles();

        bool IsInStockInOther(long titleId);

        IRefreshResponse Refresh(long dualKioskId);

        Task<IRefreshResponse> RefreshAsync(long dualKioskId);

        IUpdateTitlesResponse UpdateTitles(long dualKioskId, IEnumerable<long> titleIds);

        Task<IUpdateTitlesResponse> UpdateTitlesAsync(long dualKioskId, IEnumerable<long> titleIds);

        IInStockInOtherResponse InStockInOther(IEnumerable<long> titleIds);

        Task<IInStockInOtherResponse> InStockInOtherAsync(IEnumerable<long> titleIds);
    }

    public interface IRefreshResponse
    {
        string Error { get; }
    }

    public interface IUpdateTitlesResponse
    {
        /// <summary>
        /// Keyed by title id, with an int count for each.
        /// </summary>
        Dictionary<long, int> TitlesCount { get; }
    }

    public interface IInStockInOtherResponse
    {
        List<long> InStock { get; }
    }
}
