 /*
  * Calls the paired dual kiosk's service over HTTP and caches which titles that are out of stock
  * locally are available there. The parameterless LoadInStockInOther and UpdateTitles collect
  * out-of-stock title IDs from the data service, call the matching endpoint, and replace the
  * shared _inStockInOther set that IsInStockInOther reads. Each endpoint method posts an anonymous
  * request object under api/dual, using a per-call timeout from configuration. Each reports a
  * failure through the response's Error field instead of throwing. The Async variants run the same
  * synchronous call on the thread pool.
  */
 namespace Brarito.Rental.Services.KioskClientService.Dual
{
    #region Imports

    using Model.DataService;
    using Model.KioskClientService;
    using Model.KioskClientService.Kiosk;
    using Model.KioskProduct;
    using Model.KioskClientService.Dual;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core;
    using Configuration;
    using Brarito.Rental.Model;

    #endregion

    internal class KioskClientServiceDual : BaseKioskClientService, IKioskClientServiceDual
    {
        #region Refresh

        public void Refresh()
        {
            LogHelper.Instance.Log($"KCS.Dual.{nameof(KioskClientServiceDual)}.{nameof(Refresh)}");

            // The call is skipped when no dual kiosk is paired or its id is not positive. The
            // overload's response is discarded, so failures show only in the log.
            if (DualKiosk != null && DualKiosk.KioskId > 0)
            {
                Refresh(DualKiosk.KioskId);
            }
        }

        #endregion

        #region LoadInStockInOther

        public void LoadInStockInOther()
        {
            LogHelper.Instance.Log($"KCS.Dual.{nameof(KioskClientServiceDual)}.{nameof(LoadInStockInOther)}");

            // Starting empty means every skipped or failed path still clears the cache below.
            var inStockInOther = new List<long>();

            if (DualKiosk != null && ShowDualInStock)
            {
                var outOfStockTitles = GetOutOfStockTitleIds();

                if (outOfStockTitles.Count > 0)
                {
                    var response = InStockInOther(outOfStockTitles);

                    // A null response gives an empty list, which empties the cache.
                    inStockInOther = response?.InStock ?? new List<long>();
                }
            }

            _inStockInOther.Clear();

            inStockInOther.ForEach(titleId => {

                // TryAdd ignores duplicate IDs. The null values are never read.
                _inStockInOther.TryAdd(titleId, null);
            });
        }

        #endregion

        #region UpdateTitles

        public void UpdateTitles()
        {
            LogHelper.Instance.Log($"KCS.Dual.{nameof(KioskClientServiceDual)}.{nameof(UpdateTitles)}");

            var inStockInOther = new List<long>();

            // Unlike LoadInStockInOther, this path also needs a positive dual kiosk id, which is
            // sent to the remote service.
            if (DualKiosk != null && DualKiosk.KioskId > 0 && ShowDualInStock)
            {
                var outOfStockTitles = GetOutOfStockTitleIds();

                if (outOfStockTitles.Count > 0)
                {
                    var response = UpdateTitles(DualKiosk.KioskId, outOfStockTitles);

                    // Keeps only titles with a positive count. For example, TitlesCount {101: 2,
                    // 102: 0} gives [101]. A null response or null TitlesCount gives an empty
                    // list.
                    inStockInOther = response?.TitlesCount?.Where(tc => tc.Value > 0).Select(tc => tc.Key).ToList() ?? new List<long>();
                }
            }

            _inStockInOther.Clear();

            inStockInOther.ForEach(titleId => {

                _inStockInOther.TryAdd(titleId, null);
            });
        }

        #endregion

        #region IsInStockInOther

        /// <summary>
        /// Answers from the last load only. It stays false for every title until one of the loaders
        /// has filled the set.
        /// </summary>
        public bool IsInStockInOther(long titleId) => _inStockInOther.ContainsKey(titleId);

        #endregion

        #region Refresh

        public IRefreshResponse Refresh(long dualKioskId)
        {
            var response = new RefreshResponse();

            try
            {
                var identification = new { KioskId = dualKioskId };

                LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(Refresh)} - sending request of {identification.ToJson()}");

                // The timeout comes from the Dual.RefreshTimeout setting. Any ExceptionStatus
                // other than Success is turned into an Error string below.
                var result = ExecuteWebRequest<RefreshResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/refresh"), identification, "POST", Services.Configuration.Configuration.Instance.KioskSession.Dual.RefreshTimeout);

                LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(Refresh)} - response: {result.ToJson()}");

                switch (result.ExceptionStatus)
                {
                    // On success, only a log entry is written. The returned response carries no
                    // data, and its Error is left unset.
                    case Exceptions.ExceptionStatus.Success:

                        LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(Refresh)} - api call successful");

                        break;
                    default:

                        var error = $"api call returned result code: {result.ExceptionStatus}";

                        LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(Refresh)} - {error}");

                        response.Error = error;

                        break;
                }
            }
            catch (Exception e)
            {
                // The exception detail goes only to the log, while Error holds a fixed message.
                var error = $"{nameof(KioskClientServiceDual)}.{nameof(Refresh)} - An unhandled exception was raised!";

                LogHelper.Instance.Log(error, e);

                response.Error = error;
            }

            return response;
        }

        /// <summary>
        /// Task.Run moves the blocking web request onto a thread pool thread. The result is
        /// whatever the synchronous overload returns.
        /// </summary>
        public async Task<IRefreshResponse> RefreshAsync(long dualKioskId) => await Task.Run(() => Refresh(dualKioskId));

        #endregion

        #region UpdateTitles

        public IUpdateTitlesResponse UpdateTitles(long dualKioskId, IEnumerable<long> titleIds)
        {
            var response = new UpdateTitlesResponse();

            try
            {
                // Both the kiosk id and the title IDs go into the request, and the same object is
                // logged as JSON.
                var identification = new { KioskId = dualKioskId, TitleIds = titleIds };

                LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.UpdateTitle - sending request of {identification.ToJson()}");

                var result = ExecuteWebRequest<UpdateTitlesResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/updatetitles"), identification, "POST", Services.Configuration.Configuration.Instance.KioskSession.Dual.UpdateTitlesTimeout);

                switch (result.ExceptionStatus)
                {
                    case Exceptions.ExceptionStatus.Success:

                        LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(UpdateTitles)} - api call successful");

                        // Only TitlesCount is carried over from the service result into the
                        // returned response.
                        response.TitlesCount = result.Response.TitlesCount;

                        break;
                    default:

                        var error = $"api call returned result code: {result.ExceptionStatus}";

                        LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(UpdateTitles)} - {error}");

                        response.Error = error;

                        break;
                }
            }
            catch (Exception e)
            {
                var error = $"{nameof(KioskClientServiceDual)}.{nameof(UpdateTitles)} - An unhandled exception was raised!";

                LogHelper.Instance.Log(error, e);

                response.Error = error;
            }

            return response;
        }

        public async Task<IUpdateTitlesResponse> UpdateTitlesAsync(long dualKioskId, IEnumerable<long> titleIds) => await Task.Run(() => UpdateTitles(dualKioskId, titleIds));

        #endregion

        #region InStockInOther

        public IInStockInOtherResponse InStockInOther(IEnumerable<long> titleIds)
        {
            var response = new InStockInOtherResponse();

            try
            {
                // Only the title IDs are sent here, with no kiosk id, unlike the other two
                // endpoints.
                var identification = new { TitleIds = titleIds };

                LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(InStockInOther)} - sending request of {identification.ToJson()}");

                var result = ExecuteWebRequest<InStockInOtherResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/instockinother"), identification, "POST", Services.Configuration.Configuration.Instance.KioskSession.Dual.InStockInOtherTimeout);

                LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(InStockInOther)} - response: {result.ToJson()}");

                switch (result.ExceptionStatus)
                {
                    case Exceptions.ExceptionStatus.Success:

                        LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(InStockInOther)} - api call successful");

                        // The IDs are appended to this response's own InStock list. A null result
                        // list makes AddRange throw, which the catch block reports as an Error.
                        response.InStock.AddRange(result.Response.InStock);

                        break;
                    default:

                        var error = $"api call returned result code: {result.ExceptionStatus}";

                        LogHelper.Instance.Log($"{nameof(KioskClientServiceDual)}.{nameof(InStockInOther)} - {error}");

                        response.Error = error;

                        break;
                }
            }
            catch (Exception e)
            {
                var error = $"{nameof(KioskClientServiceDual)}.{nameof(InStockInOther)} - An unhandled exception was raised!";

                LogHelper.Instance.Log(error, e);

                response.Error = error;
            }

            return response;
        }

        public async Task<IInStockInOtherResponse> InStockInOtherAsync(IEnumerable<long> titleIds) => await Task.Run(() => InStockInOther(titleIds));

        #endregion

        #region Private

        /// <summary>
        /// This is resolved through the service locator on every access. It is null when the kiosk
        /// service, its Kiosk, or the pairing is missing.
        /// </summary>
        NearbyKiosk DualKiosk => ServiceLocator.Instance.GetService<IKioskClientService>()?.Kiosk?.DualKiosk;

        /// <summary>
        /// This is false when no configuration service is registered.
        /// </summary>
        bool ShowDualInStock => ServiceLocator.Instance.GetService<IConfiguration>()?.KioskSession.Browse.ShowDualInStock ?? false;

        List<long> GetOutOfStockTitleIds()
        {
            var outOfStockTitleIds = new List<long>();

            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            if (dataService != null)
            {
                // Only the out list is used. It asks for HOME-family titles of all types, with no
                // browse filter or sort.
                dataService.GetProducts(BrowseViewFilter.None, TitleFamily.HOME, TitleType.All, BrowseSort.None, null, null, null, null, true, null, null, out List<IKioskProduct> products);

                // Products that are not titles are dropped. For example, [in-stock title A,
                // out-of-stock title B, non-title C] gives the titles [A, B], and then only B's
                // ProductId.
                var titles = products?.Where(kp => kp as ITitleProduct != null).Select(kp => kp as ITitleProduct).ToList();

                outOfStockTitleIds = titles?.Where(tp => !tp.InStock).Select(tp => tp.ProductId).ToList() ?? new List<long>();
            }

            // The list is empty when the data service is missing, and an empty list makes both
            // loaders skip the remote call.
            return outOfStockTitleIds;
        }

        /// <summary>
        /// Both loaders and IsInStockInOther share this dictionary. Its values are always null, so
        /// it works as a concurrent set of title IDs.
        /// </summary>
        ConcurrentDictionary<long, string> _inStockInOther = new ConcurrentDictionary<long, string>();

        #endregion

        #region Constants

        /// <summary>
        /// This path is placed after KioskClientServiceBaseUrl for the refresh, updatetitles and
        /// instockinother endpoints.
        /// </summary>
        const string _apiPath = "api/dual";

        #endregion
    }
}
