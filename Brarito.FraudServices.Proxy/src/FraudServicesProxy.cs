/*
 * Sends fraud data messages to one of two remote HTTP services: an older endpoint authorized with
 * a bearer token, and an AWS gateway authorized with an API key and the kiosk id. Each public
 * method pairs a message type and a relative API path with one of the two senders and passes them
 * to ExecuteMessage. ExecuteMessage decodes the JSON payload, logs a shortened copy, posts the
 * original text and parses the reply into a dictionary. Base URLs and keys are read from
 * IConfiguration on every call, so nothing is cached between requests.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Brarito.FraudServices.Proxy
{
    public class FraudServicesProxy
    {
        /// <summary>
        /// Shared instance. The private constructor keeps other code from creating its own.
        /// </summary>
        public static FraudServicesProxy Instance
        {
            get
            {
                return Singleton<FraudServicesProxy>.Instance;
            }
        }

        /// <summary>
        /// Older-service variant of BarcodeTracking. The other public methods differ only in
        /// message type, path and sender.
        /// </summary>
        public IDictionary<string, object> OldBarcodeTracking(byte[] payload)
        {
            return ExecuteMessage("BarcodeTracking", 
                "api/Fraud/addbarcodetracking", 
                payload, 
                PerformOldRemoteMessage);
        }

        public IDictionary<string, object> AwsBarcodeTracking(byte[] payload)
        {
            return ExecuteMessage("BarcodeTracking", 
                "api/frauddata/BarcodeTracking", 
                payload, 
                PerformAwsRemoteMessage);
        }

        public IDictionary<string, object> OldUploadDiscImage(byte[] payload)
        {
            return ExecuteMessage("UploadDiscImage",
                "api/Fraud/discimage",
                payload,
                PerformOldRemoteMessage);
        }

        public IDictionary<string, object> AwsUploadDiscImage(byte[] payload)
        {
            return ExecuteMessage("UploadDiscImage",
                "api/frauddata/DiscImage",
                payload,
                PerformAwsRemoteMessage);
        }

        /// <summary>
        /// Starts from { "success": false }. An empty reply keeps that default, and a non-empty
        /// reply replaces it with the parsed reply. Any exception keeps the default and adds
        /// "ExceptionRaised": true.
        /// </summary>
        private IDictionary<string, object> ExecuteMessage(string messageType, string apiUri, byte[] payload, PerformRemoteMessage caller)
        {
            using (ExecutionTimer fraudServicesCallTimer = new ExecutionTimer())
            {
                var result = new Dictionary<string, object> { { "success", false } };

                try
                {
                    // The payload is decoded as ASCII and must hold a JSON object, since it is
                    // parsed into a string-keyed dictionary.
                    var jsonStringData = Encoding.ASCII.GetString(payload);
                    var jsonObjectData = jsonStringData.ToObject<Dictionary<string, object>>();

                    // Only the logged copy is shortened. An "Image" value of 5000 characters is
                    // logged as its first 10 characters followed by " ... 5000", while the full
                    // text still goes out in jsonStringData.
                    if (jsonObjectData.ContainsKey("Image"))
                    {
                        string base64string = jsonObjectData["Image"] as string;
                        string head = string.IsNullOrEmpty(base64string) ? string.Empty : base64string.Substring(0, Math.Min(10, base64string.Length));
                        jsonObjectData["Image"] = $"{head} ... {base64string?.Length ?? 0}";
                    }

                    var jsonFilteredStringData = jsonObjectData.ToJson();
                    var jsonPrettyStringData = jsonFilteredStringData.ToPrettyJson();

                    // Pretty-printed JSON is logged when it is at most 10000 characters; otherwise
                    // the compact form is logged.
                    LogHelper.Instance.Log($"FraudServicesProxy JSON request: type {messageType}; body: {(jsonPrettyStringData.Length <= 10000 ? jsonPrettyStringData : jsonFilteredStringData)}");

                    // Sends the unaltered payload text, not the shortened copy built for logging.
                    string response = caller(apiUri, jsonStringData);
                    LogHelper.Instance.Log($"FraudServicesProxy JSON response: type {messageType}; response: {response.ToPrettyJson()}");
                    // The logged time covers payload decoding, logging and the remote call, but
                    // not parsing the reply.
                    LogHelper.Instance.Log($"FraudServicesProxy call execution time: {fraudServicesCallTimer.Elapsed}");
                    if (!string.IsNullOrEmpty(response)) result = response.ToDictionary();
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log($"An unhandled exception was raised in FraudServicesProxy.ExecuteMessage.", e);
                    result["ExceptionRaised"] = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Sender signature: takes a relative API path and a JSON body, and returns the reply text,
        /// or null when the URI cannot be built.
        /// </summary>
        private delegate string PerformRemoteMessage(string apiUri, string body);

        /// <summary>
        /// Posts to the older service with an Authorization bearer header built from
        /// FraudServicesKey.
        /// </summary>
        private string PerformOldRemoteMessage(string apiUri, string body)
        {
            // Relative resolution keeps the whole base path because MakeUri always ends it with a
            // slash.
            if (Uri.TryCreate(OldFraudServicesBaseUri, apiUri, out Uri uri))
            {
                LogHelper.Instance.Log("FraudServicesProxy remote URL: {0}", uri);

                WebRequest request = WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = body.Length;
                request.Headers.Add(string.Format("Authorization: Bearer {0}", OldAuthorizationKey));

                return MakeCall(request, body);
            }

            LogHelper.Instance.Log($"Unable to create Uri from {OldFraudServicesBaseUri} and {apiUri}");
            return null;
        }

        private string PerformAwsRemoteMessage(string apiUri, string body)
        {
            if (Uri.TryCreate(AwsFraudServicesBaseUri, apiUri, out Uri uri))
            {
                LogHelper.Instance.Log("FraudServicesProxy remote URL: {0}", uri);

                WebRequest request = WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = body.Length;

                // Add headers required for AWS Gateway.
                request.Headers.Add("x-api-key", AwsAuthorizationKey);
                // The kiosk id part is empty when no IStoreManager is registered.
                request.Headers.Add(string.Format($"x-brarito-kioskid: {ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId}"));

                return MakeCall(request, body);
            }

            LogHelper.Instance.Log($"Unable to create Uri from {AwsFraudServicesBaseUri} and {apiUri}");
            return null;
        }

        /// <summary>
        /// Recomputed from configuration on each access. It is null when FraudServicesUrl or the
        /// configuration service is missing.
        /// </summary>
        private Uri OldFraudServicesBaseUri
        {
            get
            {
                Uri fraudServicesUrl = MakeUri(ServiceLocator.Instance.GetService<IConfiguration>()?.FraudServicesUrl);
                return fraudServicesUrl;
            }
        }

        private Uri AwsFraudServicesBaseUri
        {
            get
            {
                Uri awsFraudServicesUrl = MakeUri(ServiceLocator.Instance.GetService<IConfiguration>()?.AwsFraudServicesUrl);
                return awsFraudServicesUrl;
            }
        }

        /// <summary>
        /// Read on each access, and null when configuration is missing.
        /// </summary>
        private string OldAuthorizationKey
        {
            get
            {
                string fraudServicesKey = ServiceLocator.Instance.GetService<IConfiguration>()?.FraudServicesKey;
                return fraudServicesKey;
            }
        }

        private string AwsAuthorizationKey
        {
            get
            {
                string awsfraudServicesKey = ServiceLocator.Instance.GetService<IConfiguration>()?.AwsFraudServicesKey;
                return awsfraudServicesKey;
            }
        }

        private FraudServicesProxy()
        {

        }

        /// <summary>
        /// Normalizes the base to exactly one trailing slash, so a base ending in "/svc//" becomes
        /// ".../svc/". Resolving "api/frauddata/DiscImage" against it then gives
        /// ".../svc/api/frauddata/DiscImage" instead of replacing "svc".
        /// </summary>
        private Uri MakeUri(string url)
        {
            return url != null ? new Uri($"{url?.TrimEnd('/')}/") : null;
        }

        /// <summary>
        /// Writes the body as UTF-8, sends it, and returns the whole reply URL-decoded. Network and
        /// HTTP errors throw here and are caught in ExecuteMessage.
        /// </summary>
        private string MakeCall(WebRequest request, string payload)
        {
            LogHelper.Instance.Log("...Making remote call using HTTPS POST.");

            // The request stream is closed before GetResponse so the body is complete when the
            // reply is requested.
            var stream = request.GetRequestStream();
            var encodedPayload = Encoding.UTF8.GetBytes(payload);
            stream.Write(encodedPayload, 0, payload.Length);
            stream.Close();

            using (var response = request.GetResponse())
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return HttpUtility.UrlDecode(reader.ReadToEnd());
                }
            }
        }
    }
}
