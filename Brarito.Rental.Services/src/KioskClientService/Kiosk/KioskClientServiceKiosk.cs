/*
 * Fetches the kiosks near this one from the kiosk client service and caches them, together with
 * the nearest one flagged as dual. LoadNearbyKiosks takes the kiosk id from the store manager,
 * calls GetNearbyKiosks, sorts the list and picks the dual kiosk. NearbyKiosks, DualKiosk, HasDual
 * and KioskLabel only read that cached state, so they return null, false or "A" until
 * LoadNearbyKiosks has run. GetNearbyKiosks catches exceptions from the request and reports them
 * through the response's Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Kiosk;
using Brarito.Rental.Services.Configuration;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Kiosk
{
    public class KioskClientServiceKiosk : BaseKioskClientService, IKioskClientServiceKiosk
    {
        private const string _apiPath = "api/kiosk";

        private List<NearbyKiosk> _nearbyKiosks;
        private NearbyKiosk _dualKiosk;

        public List<NearbyKiosk> NearbyKiosks => _nearbyKiosks;

        public NearbyKiosk DualKiosk => _dualKiosk;

        public bool HasDual => _dualKiosk != null;

        /// <summary>
        /// The result is "B" only when the dual kiosk's label is exactly "A". With no dual, an
        /// empty label or a label of "B", it returns "A".
        /// </summary>
        public string KioskLabel => string.IsNullOrEmpty(_dualKiosk?.Label) || _dualKiosk.Label != "A" ? "A" : "B";

        public void LoadNearbyKiosks()
        {
            LogHelper.Instance.Log("KCS.Kiosk.KioskClientServiceKiosk.LoadNearbyKiosks");
            // A missing store manager or a zero id gives 0, which skips the request. NearbyKiosks
            // and DualKiosk then become null.
            var kioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0;
            var response = kioskId > 0 ? GetNearbyKiosks(kioskId) : null;
            // Kiosks are sorted by distance, and ties are broken by id. For example, ids 7 and 3
            // at 1.5 miles each come out as 3 then 7. A failed request yields an empty list, not
            // null, because Kiosks starts empty.
            _nearbyKiosks = response?.Kiosks?.OrderBy(nk => nk.DistanceMiles).ThenBy(nk => nk.KioskId).ToList();
            // Because the list is already sorted, this picks the closest dual kiosk, or null when
            // none is flagged.
            _dualKiosk = _nearbyKiosks?.Where(nk => nk.IsDual).Select(nk => nk).FirstOrDefault();
        }

        public IKioskClientServiceNearbyKiosksResponse GetNearbyKiosks(long kioskId)
        {
            var response = new KioskClientServiceNearbyKiosksResponse()
            {
                MessageId = Guid.NewGuid()
            };
            try
            {
                var data = new { response.MessageId, KioskId = kioskId };
                LogHelper.Instance.Log($"KioskClientServiceKiosk.GetNearbyKiosks - sending request of {data.ToJson()}");
                // POSTs the message id and kiosk id to the base URL plus "/api/kiosk/nearby". The
                // timeout comes from the kiosk session configuration.
                var web_result = ExecuteWebRequest<KioskClientServiceNearbyKiosksResponse>(new Uri(KioskClientServiceBaseUrl + $"/{_apiPath}/nearby"),
                    data, "POST", Services.Configuration.Configuration.Instance.KioskSession.Kiosk.NearbyKiosksTimeout);
                LogHelper.Instance.Log("KioskClientServiceKiosk.GetNearbyKiosks - response: " + web_result.ToJson());
                // Kiosks are copied only on WebExceptionStatus.Success. Any other status leaves
                // the list empty and sets Error to that status.
                if (web_result.ExceptionStatus == WebExceptionStatus.Success)
                {
                    LogHelper.Instance.Log("KioskClientServiceKiosk.GetNearbyKiosk - api call successful");
                    // A null kiosk list from the server makes AddRange throw
                    // ArgumentNullException, which the catch below turns into an Error.
                    response.Kiosks.AddRange(web_result.Response.Kiosks);
                }
                else
                {
                    var error = $"api call returned result code: {web_result.ExceptionStatus}";
                    LogHelper.Instance.Log($"KioskClientServiceKiosk.GetNearbyKiosks - {error}");
                    response.Error = error;
                }
            }
            catch (Exception e)
            {
                var error = "KioskClientServiceKiosk.GetNearbyKiosks - An unhandled exception was raised!";
                LogHelper.Instance.Log(error, e);
                response.Error = error;
            }
            return response;
        }
        public async Task<IKioskClientServiceNearbyKiosksResponse> GetNearbyKiosksAsync(long kioskId)
        {
            // Runs the blocking request on a thread-pool thread, so the caller can await it
            // without blocking.
            return await Task.Run(() => GetNearbyKiosks(kioskId));
        }
    }
}
