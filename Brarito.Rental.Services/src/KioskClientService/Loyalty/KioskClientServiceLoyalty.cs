/*
 * Calls the loyalty endpoints of the kiosk client service and turns their replies into
 * string-keyed dictionaries. EstimateAccrual and EstimateRedemption post a cart message through
 * IHttpService and pass the deserialized LoyaltyResponse to its helpers. Those helpers fill a
 * Success flag, an Items list of product id and points, and an Errors list of code and message.
 * UpdateAccount builds a payload with the PIN encrypted, posts it, and converts the reply with
 * ToUpdateAccountDictionary. Each call takes its timeout from IConfiguration.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Loyalty;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.App;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.KioskClientService.Loyalty
{
    /// <summary>
    /// KCS Loyalty service
    /// </summary>
    public class KioskClientServiceLoyalty : BaseKioskClientService, IKioskClientServiceLoyalty
    {
        private const string _apiPath = "api/loyalty";

        /// <summary>
        /// Deserialization target for both estimate calls. It also writes itself into the plain
        /// dictionary shape that the public methods return.
        /// </summary>
        private class LoyaltyResponse
        {
            public bool Success { get; set; }
            public List<Model.Error> Errors { get; set; }
            public Guid MessageId { get; set; }
            public long KioskId { get; set; }
            public List<ItemEstimation> Items { get; set; }

            /// <summary>
            /// Also used when the HTTP status failed but a body arrived, so Success is copied as
            /// received. The Items and Errors keys are added only for non-empty lists, so callers
            /// must check that a key exists. For example, one item with ProductId 42 and Points 10
            /// gives Items = [{ProductId: 42, Points: 10}].
            /// </summary>
            public void AddSuccessToDictionary(Dictionary<string, object> result)
            {
                result["Success"] = Success;

                if (Items != null && Items.Count > 0)
                {
                    // Each item becomes a dictionary keyed by the property names, so the result
                    // holds only plain collections, not the private ItemEstimation type.
                    var items = new System.Collections.ArrayList();
                    Items.ForEach(i => items.Add(new Dictionary<string, object>
                    {
                        { nameof(ItemEstimation.ProductId), i.ProductId },
                        { nameof(ItemEstimation.Points), i.Points }
                    }));
                    result["Items"] = items;
                }

                if (Errors != null && Errors.Count > 0)
                {
                    var errors = new System.Collections.ArrayList();
                    Errors.ForEach(i => errors.Add(new Dictionary<string, object>
                    {
                        { nameof(Model.Error.Code), i.Code },
                        { nameof(Model.Error.Message), i.Message }
                    }));
                    result["Errors"] = errors;
                }
            }
            /// <summary>
            /// Ignores the instance's own fields. It sets Success to false and replaces Errors with
            /// one entry that has the fixed code "(EA003)" and the given message.
            /// </summary>
            public void AddErrorToDictionary(Dictionary<string, object> result, string message)
            {
                result["Success"] = false;
                var errors = new System.Collections.ArrayList
                {
                    new Dictionary<string, object>
                    {
                        { nameof(Model.Error.Code), "(EA003)" },
                        { nameof(Model.Error.Message), message }
                    }
                };
                result["Errors"] = errors;
            }

            public class ItemEstimation
            {
                public long ProductId { get; set; }
                public int Points { get; set; }
            }
        }

        /// <summary>
        /// Request body for the update-account call. Through IMessageScrub it can produce a masked
        /// copy of itself.
        /// </summary>
        private class UpdateAccountPayload : IMessageScrub
        {
            public Guid MessageId { get; set; }
            public long KioskId { get; set; }
            public string CustomerProfileNumber { get; set; }
            public string Email { get; set; }
            public string MobilePhoneNumber { get; set; }
            public bool PunchcardOptIn { get; set; }
            public string Pin { get; set; }
            public bool TextClubOptIn { get; set; }
            public AccountSourceType AccountSourceType { get; set; }
            public bool Replay { get; set; }
            public object Scrub()
            {
                var obfuscator = new ObfuscationHelper();
                var scrubbed = new { MessageId, KioskId, CustomerProfileNumber = obfuscator.ObfuscateStringData(CustomerProfileNumber, 1, 1), Email = obfuscator.ObfuscateStringData(Email, 1, 1), MobilePhoneNumber = obfuscator.ObfuscateStringData(MobilePhoneNumber, 1, 1), PunchcardOptIn, Pin = "####", TextClubOptIn, AccountSourceType, Replay };
                return scrubbed.ToJson().ToPrettyJson();
            }
        }

        /// <summary>
        /// Estimates the point accrual and redemption Estimation for a list of products during and transaction and reports back the current point balance for the customer.
        /// </summary>
        /// <param name="payload">Payload</param>
        public async Task<IDictionary<string, object>> EstimateAccrual(CartMessage payload)
        {
            // Starts empty, and exactly one helper fills it on each path below.
            var result = new Dictionary<string, object>();

            var apiUrl = $"{_apiPath}/estimateaccrual";
            LogHelper.Instance.Log($"KioskClientServiceLoyalty.EstimateAccrual - POST'ing following estimate accrual payload to '{apiUrl}': {payload.ToJson().ToPrettyJson()}");
            var apiService = ServiceLocator.Instance.GetService<IHttpService>();

            HttpRequestMessage request = apiService.GenerateRequest(KioskClientServiceBaseUrl, apiUrl, payload, HttpMethod.Post);

            // The timeout for this call is the configured
            // KioskClientServiceEstimateAccrualTimeout.
            APIResponse<LoyaltyResponse> response = await apiService.SendRequestAsync<LoyaltyResponse>(request, ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceEstimateAccrualTimeout);

            // There are four outcomes. A success with a body is copied. A success without a body
            // becomes an error saying no response object came back. A failure without a body
            // becomes an error naming the status code. A failure with a body is copied as
            // received, including its own Success and Errors.
            if (response.IsSuccessStatusCode)
            {
                LogHelper.Instance.Log($"KioskClientServiceLoyalty.EstimateAccrual - received successful estimate accrual response: {response.Response?.ToJson()}");
                if (response.Response == null)
                {
                    // A blank LoyaltyResponse is created only so its error helper can run. It is
                    // also stored back on the response.
                    response.Response = new LoyaltyResponse();
                    response.Response.AddErrorToDictionary(result, "Successful result from KCS, but no response object");
                }
                else response.Response.AddSuccessToDictionary(result);
            }
            else
            {
                LogHelper.Instance.Log($"KioskClientServiceLoyalty.EstimateAccrual - post failed with status code: {response.StatusCode}, response: {response.Response?.ToJson()}");
                if (response.Response == null)
                {
                    response.Response = new LoyaltyResponse();
                    response.Response.AddErrorToDictionary(result, $"Status code: {response.StatusCode}");
                }
                else response.Response.AddSuccessToDictionary(result);
            }

            return result;
        }

        /// <summary>
        /// Estimates the point accrual and redemption for a list of products during a transaction and reports back the current point balance for the customer.
        /// </summary>
        /// <param name="payload">Payload</param>
        public async Task<IDictionary<string, object>> EstimateRedemption(CartMessage payload)
        {
            // Follows the same flow as EstimateAccrual, but posts to the estimate-redemption
            // endpoint with its own configured timeout.
            var result = new Dictionary<string, object>();

            var apiUrl = $"{_apiPath}/estimateredemption";
            LogHelper.Instance.Log($"KioskClientServiceLoyalty.EstimateRedemption - POST'ing following estimate redemption payload to '{apiUrl}': {payload.ToJson()}");

            var apiService = ServiceLocator.Instance.GetService<IHttpService>();

            HttpRequestMessage request = apiService.GenerateRequest(KioskClientServiceBaseUrl, apiUrl, payload, HttpMethod.Post);

            APIResponse<LoyaltyResponse> response = await apiService.SendRequestAsync<LoyaltyResponse>(request, ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceEstimateRedemptionTimeout);

            // Handles the same four outcomes as EstimateAccrual: a body is copied when present,
            // and an error entry is built when it is missing.
            if (response.IsSuccessStatusCode)
            {
                LogHelper.Instance.Log($"KioskClientServiceLoyalty.EstimateRedemption - received successful estimate redemption response: {response.Response?.ToJson()}");
                if (response.Response == null)
                {
                    response.Response = new LoyaltyResponse();
                    response.Response.AddErrorToDictionary(result, "Successful result from KCS, but no response object");
                }
                else response.Response.AddSuccessToDictionary(result);
            }
            else
            {
                LogHelper.Instance.Log($"KioskClientServiceLoyalty.EstimateAccrual - post failed with status code: {response.StatusCode}, response: {response.Response?.ToJson()}");
                if (response.Response == null)
                {
                    response.Response = new LoyaltyResponse();
                    response.Response.AddErrorToDictionary(result, $"Status code: {response.StatusCode}");
                }
                else response.Response.AddSuccessToDictionary(result);
            }

            return result;
        }

        /// <summary>
        /// Send account update request for specific Personalization account
        /// </summary>
        public async Task<IDictionary<string, object>> UpdateAccount(Guid messageId, long kioskId, string customerProfileNumber, string emailAddress, string phoneNumber, SecureString pin, bool punchcardOptIn, bool textClubOptIn, AccountSourceType source, bool replay)
        {
            var apiUrl = $"{_apiPath}/updateaccount";
            // The SecureString PIN is turned back into a plain string only to be passed to
            // EncryptionHelper.Encrypt, and the payload carries the encrypted value.
            var updateAccountPayload = new UpdateAccountPayload
            {
                MessageId = messageId,
                KioskId = kioskId,
                CustomerProfileNumber = customerProfileNumber,
                Email = emailAddress,
                MobilePhoneNumber = phoneNumber,
                Pin = EncryptionHelper.Encrypt(pin?.SecureStringToString()),
                PunchcardOptIn = punchcardOptIn,
                TextClubOptIn = textClubOptIn,
                AccountSourceType = source,
                Replay = replay
            };

            LogHelper.Instance.Log($"KioskClientServiceLoyalty.UpdateAccount - POST'ing following update account payload to '{apiUrl}': {updateAccountPayload}");

            var apiService = ServiceLocator.Instance.GetService<IHttpService>();
            HttpRequestMessage request = apiService.GenerateRequest(KioskClientServiceBaseUrl, apiUrl, updateAccountPayload, HttpMethod.Post);

            // The payload is passed again through SendRequestAsync's named payload argument,
            // alongside the request built from it.
            var response = await apiService.SendRequestAsync<UpdateAccountResponse>(request, ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceUpdateAccountTimeout, payload: updateAccountPayload);

            // Logs the raw response content before it is converted.
            LogHelper.Instance.Log("KioskClientServiceLoyalty.UpdateAccount - response: " + response.ResponseContent);

            return response.ToUpdateAccountDictionary();

        }
    }
}
