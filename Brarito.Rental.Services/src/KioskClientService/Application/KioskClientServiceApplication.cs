/*
 * Reports kiosk application lifecycle and screen changes to the kiosk client service. Start and
 * End post to their own endpoints and return whether the service answered with Success. On
 * construction the class subscribes to the view service's ViewStateChanged event, when a view
 * service is registered, and forwards qualifying view changes as posts on background tasks.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Application;
using Brarito.Rental.Services.App;
using BaseResponse = Brarito.Rental.Model.BaseResponse;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.KioskClientService.Application
{
    public class KioskClientServiceApplication : BaseKioskClientService, IKioskClientServiceApplication
    {
        private const string _apiPath = "api/application";
        private readonly IViewService _viewService;

        /// <summary>
        /// The subscription is made once per instance and not removed in this class, so each
        /// instance forwards events for as long as the view service raises them.
        /// </summary>
        public KioskClientServiceApplication()
        {
            _viewService = ServiceLocator.Instance.GetService<IViewService>();
            if (_viewService != null)
            {
                _viewService.ViewStateChanged += (o, e) =>
                {
                    // Task.Run keeps the blocking post off the thread raising the event; the
                    // returned success flag is dropped.
                    Task.Run(() => PostViewChange(e));
                };
            }
        }

        public async Task<bool> Start()
        {
            WebResult<BaseResponse> webResult = await ExecuteAsyncWebRequest<BaseResponse>(new Uri(KioskClientServiceBaseUrl + "/api/application/start"), null, "POST", 3000).ConfigureAwait(false);

            LogResponse<BaseResponse>("KioskClientServiceApplication.Start", webResult);

            return (webResult?.Response?.Success).GetValueOrDefault();

        }

        public async Task<bool> End()
        {
            WebResult<BaseResponse> webResult = await ExecuteAsyncWebRequest<BaseResponse>(new Uri(KioskClientServiceBaseUrl + "/api/application/end"), null, "POST", 3000).ConfigureAwait(false);

            LogResponse<BaseResponse>("KioskClientServiceApplication.End", webResult);

            return (webResult?.Response?.Success).GetValueOrDefault();
        }

        /// <summary>
        /// Awaitable counterpart of PostViewChange with the same filter, body and result.
        /// </summary>
        private async Task<bool> PostViewChangeAsync(ViewStateChangedArgs e)
        {
            if (e.ToView != null && (e.Type == ViewStateChangedType.VisibleChanged || e.Type == ViewStateChangedType.RemovedFromScreen))
            {
                WebResult<BaseResponse> webResult = await ExecuteAsyncWebRequest<BaseResponse>(new Uri(KioskClientServiceBaseUrl + "/api/application/viewchangedevent"), e, "POST", 3000).ConfigureAwait(false);

                LogResponse<BaseResponse>("KioskClientServiceApplication.PostViewChangedEventAsync", webResult);

                return (webResult?.Response?.Success).GetValueOrDefault();
            }
            return false;
        }

        private bool PostViewChange(ViewStateChangedArgs e)
        {
            // Only changes with a target view that are visibility changes or removals are sent,
            // with the event args as the body; anything else returns false without a request.
            if (e.ToView != null && (e.Type == ViewStateChangedType.VisibleChanged || e.Type == ViewStateChangedType.RemovedFromScreen))
            {
                WebResult<BaseResponse> webResult = ExecuteWebRequest<BaseResponse>(new Uri(KioskClientServiceBaseUrl + "/api/application/viewchangedevent"), e, "POST", 3000);

                LogResponse<BaseResponse>("KioskClientServiceApplication.PostViewChangedEvent", webResult);

                return (webResult?.Response?.Success).GetValueOrDefault();
            }
            return false;
        }
    }
}
