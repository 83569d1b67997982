/*
 * Fetches either the kiosk's current configuration or its kiosk-session configuration from a base
 * URL passed in by the caller rather than the inherited one, logging an error when a fetch does
 * not yield usable configuration.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Services.App;
using System;
using System.Net;

namespace Brarito.Rental.Services.KioskClientService.Configuration
{
    public class KioskClientServiceConfiguration : BaseKioskClientService, IKioskClientServiceConfiguration
    {
        private const string _apiPath = "api/configuration";
        public KioskConfiguration GetCurrentKioskConfiguration(string kioskClientServiceBaseUrl)
        {
            WebResult<KioskConfigurationResponse> webResult = ExecuteWebRequest<KioskConfigurationResponse>(new Uri(kioskClientServiceBaseUrl + "/api/configuration/current"), (object)null, "GET", 3000);
            HttpStatusCode? statusCode = webResult?.StatusCode;
            HttpStatusCode httpStatusCode = HttpStatusCode.OK;
            // Logs when any of these holds: no status, a status other than OK, no response, or a
            // response without configuration; e.g. an OK reply whose Kioskconfiguration is null is
            // logged and returns null. The bitwise | evaluates both sides, each guarding its own
            // nulls.
            if (((statusCode.GetValueOrDefault() != httpStatusCode ? 1 : (!statusCode.HasValue ? 1 : 0)) | ((webResult != null ? webResult.Response : (KioskConfigurationResponse)null) != null ? (webResult.Response.Kioskconfiguration == null ? 1 : 0) : 1)) != 0)
                LogHelper.Instance.Log(string.Format("Error: GetCurrentKioskConfiguration failed. StatusCode: {0}", (object)webResult?.StatusCode));
            // A configuration is still returned after a non-OK status as long as the response body
            // carried one.
            return webResult?.Response?.Kioskconfiguration;
        }

        /// <summary>
        /// Same checks and return as GetCurrentKioskConfiguration, against the kiosk-session
        /// endpoint.
        /// </summary>
        public KioskConfiguration GetKioskSessionKioskConfiguration(string kioskClientServiceBaseUrl)
        {
            WebResult<KioskConfigurationResponse> webResult = ExecuteWebRequest<KioskConfigurationResponse>(new Uri(kioskClientServiceBaseUrl + "/api/configuration/kiosksession"), (object)null, "GET", 3000);
            HttpStatusCode? statusCode = webResult?.StatusCode;
            HttpStatusCode httpStatusCode = HttpStatusCode.OK;
            if (((statusCode.GetValueOrDefault() != httpStatusCode ? 1 : (!statusCode.HasValue ? 1 : 0)) | ((webResult != null ? webResult.Response : (KioskConfigurationResponse)null) != null ? (webResult.Response.Kioskconfiguration == null ? 1 : 0) : 1)) != 0)
                LogHelper.Instance.Log(string.Format("Error: GetKioskSessionKioskConfiguration failed. StatusCode: {0}", (object)webResult?.StatusCode));
            return webResult?.Response?.Kioskconfiguration;
        }
    }
}
