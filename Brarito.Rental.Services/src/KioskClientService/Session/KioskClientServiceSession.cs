/*
 * Calls the kiosk client service's session endpoints under api/session. Start and End post with no
 * body and are awaited. Create posts a body carrying the kiosk session id and blocks on a
 * synchronous request. Each reports true only when a response arrives and its Success flag is set.
 */
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Session;

namespace Brarito.Rental.Services.KioskClientService.Session
{
    /// <summary>
    /// See <see cref="IKioskClientServiceSession" /> for details
    /// </summary>
    public class KioskClientServiceSession : BaseKioskClientService, IKioskClientServiceSession
    {
        private const string _apiPath = "api/session";

        /// <summary>
        /// See <see cref="IKioskClientServiceSession.Start(SessionType)" /> for details
        /// </summary>
        /// <param name="sessionType"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<bool> Start(SessionType sessionType)
        {
            // The enum value is written into the query string in its string form, so for a defined
            // single member the endpoint receives the member name.
            var start = $"{KioskClientServiceBaseUrl}/{_apiPath}/start?sessionType={sessionType}";
            // ConfigureAwait(false) lets the code after the await run without returning to the
            // caller's context.
            var result = await ExecuteAsyncWebRequest<BaseResponse>(new System.Uri(start), null, "POST", 3000).ConfigureAwait(false);
            LogResponse(nameof(KioskClientServiceSession) + "." + nameof(Start), result);
            // A missing response or payload falls through to false, the same as an explicit
            // failure.
            return result?.Response?.Success ?? false;
        }

        /// <summary>
        /// See <see cref="IKioskClientServiceSession.End" /> for details
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<bool> End()
        {
            var end = $"{KioskClientServiceBaseUrl}/{_apiPath}/end";
            var result = await ExecuteAsyncWebRequest<BaseResponse>(new System.Uri(end), null, "POST", 3000).ConfigureAwait(false);
            LogResponse(nameof(KioskClientServiceSession) + "." + nameof(End), result);
            return result?.Response?.Success ?? false;
        }

        /// <summary>
        /// See <see cref="IKioskClientServiceSession.Create" /> for details
        /// </summary>
        /// <param name="kioskSessionId"></param>
        /// <returns></returns>
        public bool Create(System.Guid kioskSessionId)
        {
            var createSessionRequest = new CreateSessionRequest
            {
                KioskSessionId = kioskSessionId
            };
            var create = $"{KioskClientServiceBaseUrl}/{_apiPath}";
            var result = ExecuteWebRequest<BaseResponse>(new System.Uri(create), createSessionRequest, "POST", 3000);
            LogResponse(nameof(KioskClientServiceSession)+"."+nameof(Create), result);
            return result?.Response?.Success ?? false;
        }
        
        /// <summary>
        /// Serialized as the POST body of Create; its one property names the session being created.
        /// </summary>
        private class CreateSessionRequest
        {
            public System.Guid KioskSessionId { get; set; }
        }
    }
}
