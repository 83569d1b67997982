/*
 * Sends kiosk data to a remote JSON HTTP service and returns the reply as a dictionary.
 * ExecuteMessage logs the payload, calls PerformRemoteMessage, logs the reply and timing, and
 * parses a non-empty reply. PerformRemoteMessage builds the endpoint from a base URI and key
 * loaded lazily from configuration. It adds bearer authorization, kiosk id and session id headers,
 * posts the body and URL-decodes the reply. The base URI and key are cached on the instance once
 * both are valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Jayrock.Json.Conversion;
using Brarito.Core;
using Brarito.KioskDataServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.KioskDataServices.Proxy
{
    internal class KioskDataServicesProxy
    {
        /// <summary>
        /// Cached together with the key by LoadUriAndKey, and null until configuration supplies
        /// both a parseable URL and a non-empty key.
        /// </summary>
        private Uri _kioskDataServicesBaseUri;
        private String _kioskDataServicesKey;

        public static KioskDataServicesProxy Instance
        {
            get { return Singleton<KioskDataServicesProxy>.Instance; }
        }

        /// <summary>
        /// Private, so callers reach the proxy through Instance.
        /// </summary>
        private KioskDataServicesProxy() { }

        public IDictionary<string, object> AddKioskSessionJson(byte[] payload)
        {
            return ExecuteMessage("AddKioskSessionJson", "api/KioskData/AddKioskSessionJson", payload);
        }

        private IDictionary<string, object> ExecuteMessage(String messageType, String apiUri, byte[] payload)
        {
            using (var timer = new ExecutionTimer())
            {
                // This is the result when the call throws or the reply is null or empty: success
                // is false, and the catch also sets ExceptionRaised to true.
                var responseData = new Dictionary<string, object> { { "success", false } };
                try
                {
                    var request = Encoding.UTF8.GetString(payload);
                    var requestFormatted = request.ToPrettyJson();
                    // The pretty-printed body is logged only when it is at most 10000 characters;
                    // longer bodies are logged as received.
                    LogHelper.Instance.Log("KioskDataServicesProxy JSON request: type " + messageType + "; body: " + (requestFormatted.Length <= 10000 ? requestFormatted : request));

                    var response = PerformRemoteMessage(apiUri, request, KioskDataServicesKey);

                    LogHelper.Instance.Log("KioskDataServicesProxy JSON response: type " + messageType + "; response: " + response.ToPrettyJson());
                    LogHelper.Instance.Log(string.Format("KioskDataServicesProxy call execution time: {0}", timer.Elapsed));

                    if (!string.IsNullOrEmpty(response))
                    {
                        responseData = response.ToDictionary();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in KioskDataServicesProxy.ExecuteMessage.", e);
                    (responseData)["ExceptionRaised"] = true;
                }
                return responseData;
            }
        }

        /// <summary>
        /// Returns the URL-decoded response body, or null when the endpoint URI cannot be built,
        /// for example while the base URI is still unset. Errors from the web request are not
        /// caught here and reach ExecuteMessage's catch.
        /// </summary>
        private String PerformRemoteMessage(String apiUri, String jsonRequest, String authorizationKey)
        {
            Uri endpoint;
            if (Uri.TryCreate(KioskDataServicesBaseUri, apiUri, out endpoint))
            {
                LogHelper.Instance.Log("KioskDataServicesProxy remote URL: {0}", endpoint);

                var postBody = jsonRequest;
                var request = WebRequest.Create(endpoint);

                request.Method = "POST";
                request.ContentType = "application/json";
                // ContentLength counts the UTF-8 bytes the body is written as.
                request.ContentLength = Encoding.UTF8.GetByteCount(postBody);

                // The configured key is sent as a bearer token, and Headers.Add parses the "Name:
                // value" string form.
                request.Headers.Add("Authorization: Bearer " + authorizationKey);

                var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                if (storeManager != null)
                {
                    request.Headers.Add("x-brarito-kioskid", storeManager.KioskId.ToString());
                    LogHelper.Instance.Log(string.Format("Added {0} header where KioskId = '{1}'", "x-brarito-kioskid", storeManager.KioskId));
                }
                else
                {
                    LogHelper.Instance.Log("Could not add x-brarito-kioskid header; Store Manager is null.");
                }

                // The session id is sent as the activity id header only when the body parses and
                // carries a non-blank SessionId.
                var sessionId = GetSessionIdFromBody(postBody);
                if (!String.IsNullOrWhiteSpace(sessionId))
                {
                    request.Headers.Add("x-brarito-activityid", sessionId);
                }

                LogHelper.Instance.Log("...Making remote call using HTTPS " + "POST.");

                var data = Encoding.UTF8.GetBytes(postBody);
                var requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();

                using (var response = request.GetResponse())
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // The whole reply body is URL-decoded before it is returned for dictionary
                        // parsing.
                        return HttpUtility.UrlDecode(reader.ReadToEnd());
                    }
                }
            }

            LogHelper.Instance.Log(string.Format("Unable to create Uri from {0} and {1}", KioskDataServicesBaseUri, apiUri));
            return null;
        }

        private string GetSessionIdFromBody(string body)
        {
            try
            {
                // The body is read as an AddKioskSessionRequest. Any parse failure is logged along
                // with the body and yields null, so no activity header is added.
                var request = (AddKioskSessionRequest)JsonConvert.Import(typeof(AddKioskSessionRequest), body);

                return request.SessionId;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unable get sessionId from body: " + body, ex);
                return null;
            }
        }

        private void LoadUriAndKey()
        {
            // Configuration is reread on every access until both values are cached. After that
            // they are never reread, so later configuration changes are not seen.
            if (_kioskDataServicesBaseUri == null || _kioskDataServicesKey == null)
            {
                var _configuration = ServiceLocator.Instance.GetService<IConfiguration>();
                if (_configuration != null)
                {
                    Uri uri = null;
                    var uriString = _configuration.KioskDataServicesUrl;
                    var key = _configuration.KioskDataServicesKey;

                    if (!string.IsNullOrEmpty(uriString))
                    {
                        uriString = uriString.TrimEnd('/') + "/";
                        try
                        {
                            uri = new Uri(uriString);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.LogException("KioskDataServicesProxy.LoadUriAndKey() - exception creating Uri!", ex);
                        }
                    }

                    // A malformed URL or an empty key leaves both fields unchanged, so the next
                    // access tries again.
                    if (uri != null && !string.IsNullOrEmpty(key))
                    {
                        _kioskDataServicesBaseUri = uri;
                        _kioskDataServicesKey = key;
                    }
                }
            }
        }

        private Uri KioskDataServicesBaseUri
        {
            get
            {
                LoadUriAndKey();
                return _kioskDataServicesBaseUri;
            }
        }

        private String KioskDataServicesKey
        {
            get
            {
                LoadUriAndKey();
                return _kioskDataServicesKey;
            }
        }
    }
}
