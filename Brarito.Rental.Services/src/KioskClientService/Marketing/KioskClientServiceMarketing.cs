using System;
using System.Net;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Core;
using Brarito.Rental.Model.KioskClientService.Marketing;
using Brarito.Rental.Model.Personalization;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Services.KioskClientService.Marketing
{
    public class KioskClientServiceMarketing : BaseKioskClientService, IKioskClientServiceMarketing
    {
        #region Fields

        private const string _apiPath = "api/marketing";

        #endregion

        #region Implementation of IKioskClientServiceMarketing

        /// <summary>
        /// Tells Personalization API to send a confirmation email to <paramref name="emailAddress"/> along with a short, personalized welcome message
        /// </summary>
        /// <param name="kioskId">The unique Brarito Id for this kiosk.</param>
        /// <param name="emailAddress">The email address for the user</param>
        /// <param name="accountNumber">The user's accountnumber</param>
        /// <returns>A remote service result instnace containing result of operation.</returns>
        public IRemoteServiceResult EmailConfirmation(long kioskId, string emailAddress, string accountNumber)
        {
            // Both branches below set Success, so the value it starts with never reaches the
            // caller.
            IRemoteServiceResult remoteServiceResult = new RemoteServiceResult();

            // The route is spelled out literally and does not use _apiPath, so changing that
            // constant does not move this call.
            Uri emailConfirmationAPI = new Uri(
                $"{KioskClientServiceBaseUrl}/api/marketing/emailconfirmation"
                );

            // Each call gets a new MessageId from Guid.NewGuid, and TransactionDate is local time
            // from DateTime.Now, not UTC.
            var requestData = new EmailConfirmationPayload
            {
                MessageId = Guid.NewGuid(),
                KioskId = kioskId,
                Email = emailAddress,
                AccountNumber = accountNumber,
                TransactionDate = DateTime.Now
            };

            LogHelper.Instance.Log(
                $"KioskClientServiceMarketing.EmailConfirmation - POST'ing following email confirmation payload to '{emailConfirmationAPI.AbsoluteUri}': {requestData.Obfuscate()}"
            );

            // POSTs the payload and reads the body as EmailConfirmationResponse; KioskOptIn passes
            // the same fourth argument, 20000.
            var apiWebResult = ExecuteWebRequest<EmailConfirmationResponse>(
                emailConfirmationAPI,
                requestData,
                "POST",
                20000
            );

            // Only the transport status picks the branch. A request that arrived but was refused
            // by the service still lands here, and its verdict is carried in Response.Success and
            // Response.Errors.
            if (apiWebResult.ExceptionStatus == WebExceptionStatus.Success)
            {
                LogHelper.Instance.Log($"KioskClientServiceMarketing.EmailConfirmation - received successful email confimration response: {apiWebResult.Response.Obfuscate()}");

                // Success mirrors the service's own flag, not just the transport outcome.
                // ConfirmationStatus is stored as its enum name; the other values keep their
                // types, so email_verified can hold null because EmailVerified is bool?.
                remoteServiceResult.Success = apiWebResult.Response.Success;
                remoteServiceResult.Properties["confirmation_status"] = apiWebResult.Response.ConfirmationStatus.ToString();
                remoteServiceResult.Properties["customer_profile_number"] = apiWebResult.Response.CustomerProfileNumber;
                remoteServiceResult.Properties["mobile_phone_number"] = apiWebResult.Response.MobilePhoneNumber;
                remoteServiceResult.Properties["prompt_for_perks"] = apiWebResult.Response.PromptForPerks;
                remoteServiceResult.Properties["prompt_for_early_id"] = apiWebResult.Response.PromptForEarlyId;
                remoteServiceResult.Properties["text_club_enabled"] = apiWebResult.Response.TextClubEnabled;
                remoteServiceResult.Properties["email_verified"] = apiWebResult.Response.EmailVerified;

                // Errors starts as an empty list, so this guard matters only if the deserialised
                // body sets it to null.
                if(apiWebResult.Response.Errors != null)
                {
                    remoteServiceResult.Errors.AddRange(apiWebResult.Response.Errors);
                }
            }
            else
            {
                LogHelper.Instance.Log($"KioskClientServiceMarketing.EmailConfirmation - post failed with status code: {apiWebResult.ExceptionStatus}");

                remoteServiceResult.Success = false;
                // A failed transport yields exactly one error, with code (EC000) and the status
                // name as its text; for example, status Timeout gives the message Timeout.
                remoteServiceResult.Errors.Add(KioskEngine.ComponentModel.Error.NewError("(EC000)", apiWebResult.ExceptionStatus.ToString(), string.Empty));
            }

            return remoteServiceResult;
        }

        /// <summary>
        /// Tells PAPI to perform a kiosk opt in with the opt in items given
        /// </summary>
        /// <param name="kioskId">The unique Brarito Id for this kiosk.</param>
        /// <param name="optInItems">The list of optin items to use.</param>
        /// <returns>A remote service result instnace containing result of operation.</returns>
        public ErrorList KioskOptIn(long kioskId, IEnumerable<IOptInItem> optInItems)
        {
            // Returned as is, so an empty list means the POST came back with status Success.
            ErrorList remoteServiceResult = new ErrorList();

            Uri kioskOptInAPI = new Uri(
                $"{KioskClientServiceBaseUrl}/api/marketing/kioskoptin"
                );

            var requestData = new KioskOptInPayload
            {
                MessageId = Guid.NewGuid(),
                KioskId = kioskId,
                RequestDate = DateTime.Now
            };
            // OptInItems starts empty, so AddRange appends the caller's items. A null optInItems
            // throws ArgumentNullException here, before anything is logged or sent.
            requestData.OptInItems.AddRange(optInItems);

            LogHelper.Instance.Log(
                $"KioskClientServiceMarketing.KioskOptIn - POST'ing following kiosk opt in payload to '{kioskOptInAPI.AbsoluteUri}': {requestData.Obfuscate()}"
            );

            // The body is read as a loose dictionary so that error entries can be pulled out by
            // key below.
            var apiWebResult = ExecuteWebRequest<Dictionary<string, object>>(
                kioskOptInAPI,
                requestData,
                "POST",
                20000
            );

            // if we didn't get all error free then error
            if (apiWebResult.ExceptionStatus != WebExceptionStatus.Success)
            {
                // A failed call that still carries a body with an Errors entry produces one error
                // per element. Each element must be a string-object dictionary with Code and
                // Message keys, because both are cast and read directly.
                if(apiWebResult.Response != null && apiWebResult.Response.ContainsKey("Errors"))
                {
                    foreach (Dictionary<string, object> error in (List<Dictionary<string,object>>)apiWebResult.Response["Errors"])
                    {
                        remoteServiceResult.Add(KioskEngine.ComponentModel.Error.NewError(error["Code"].ToString(), error["Message"].ToString(), string.Empty));
                    }
                }
                else
                {
                    // With no body, or a body without an Errors key, the caller gets a single
                    // generic (KOI000) error.
                    remoteServiceResult.Add(KioskEngine.ComponentModel.Error.NewError("(KOI000)", $"KioskClientServiceMarketing.KioskOptIn - api call failed with no specific errors", string.Empty));
                }

            }

            return remoteServiceResult;
        }

        /// <summary>
        /// Shared by the nested payload and response classes so that each can render a masked JSON
        /// copy for logging.
        /// </summary>
        private interface IObfuscate
        {
            string Obfuscate();
        }

        private class EmailConfirmationPayload : IObfuscate
        {
            public Guid MessageId { get; set; }

            public long KioskId { get; set; }

            public string Email { get; set; }

            public string AccountNumber { get; set; }

            public DateTime TransactionDate { get; set; }

            public string Obfuscate()
            {
                var helper = new ObfuscationHelper();
                var obfuscatedPayload = new EmailConfirmationPayload
                {
                    MessageId = this.MessageId,
                    KioskId = this.KioskId,
                    Email = helper.ObfuscateStringData(this.Email, 1, 1),
                    AccountNumber = helper.ObfuscateStringData(this.AccountNumber, 3, 0),
                    TransactionDate = this.TransactionDate
                };

                return obfuscatedPayload.ToJson().ToPrettyJson();
            }
        }

        private class EmailConfirmationResponse : IObfuscate
        {
            public Guid MessageId { get; set; }

            public bool Success { get; set; }

            public List<KioskEngine.ComponentModel.Error> Errors { get; set; } = new List<KioskEngine.ComponentModel.Error>();

            public ConfirmationStatus ConfirmationStatus { get; set; }

            public string CustomerProfileNumber { get; set; }

            public string MobilePhoneNumber { get; set; }

            public bool PromptForPerks { get; set; }

            public bool PromptForEarlyId { get; set; }

            public bool TextClubEnabled { get; set; }

            public bool? EmailVerified { get; set; }

            public string Obfuscate()
            {
                var helper = new ObfuscationHelper();
                var obfuscatedResponse = new EmailConfirmationResponse
                {
                    MessageId = this.MessageId,
                    Success = this.Success,
                    Errors = this.Errors,
                    ConfirmationStatus = this.ConfirmationStatus,
                    CustomerProfileNumber = helper.ObfuscateStringData(this.CustomerProfileNumber, 3, 0),
                    MobilePhoneNumber = helper.ObfuscateStringData(this.MobilePhoneNumber, 1, 0),
                    PromptForPerks = this.PromptForPerks,
                    PromptForEarlyId = this.PromptForEarlyId,
                    TextClubEnabled = this.TextClubEnabled,
                    EmailVerified = this.EmailVerified
                };

                return obfuscatedResponse.ToJson().ToPrettyJson();
            }
        }

        private class KioskOptInPayload : IObfuscate
        {
            public Guid MessageId { get; set; }

            public long KioskId { get; set; }

            public List<IOptInItem> OptInItems { get; set; } = new List<IOptInItem>();
            public DateTime RequestDate { get; set; }

            public string Obfuscate()
            {
                var helper = new ObfuscationHelper();
                // IOptInItem is an interface, so the copies are created through
                // IMarketingServices.NewOptInItem, resolved from ServiceLocator on every call.
                IMarketingServices service = ServiceLocator.Instance.GetService<IMarketingServices>();
                var obfuscatedResponse = new KioskOptInPayload
                {
                    MessageId = this.MessageId,
                    KioskId = this.KioskId,
                    RequestDate = this.RequestDate
                };
                // Copies each item field by field and masks only OptInMethodData; an empty
                // OptInItems list gives a copy with no items.
                foreach (var optinItem in this.OptInItems)
                {
                    IOptInItem newOptIn = service.NewOptInItem();

                    newOptIn.CampaignName = optinItem.CampaignName;
                    newOptIn.ItemId = optinItem.ItemId;
                    newOptIn.Item_Type = optinItem.Item_Type;
                    newOptIn.OptInMethodData = helper.ObfuscateStringData(optinItem.OptInMethodData, 1, 1);
                    newOptIn.OptInMethodType = optinItem.OptInMethodType;
                    newOptIn.TemplateName = optinItem.TemplateName;

                    obfuscatedResponse.OptInItems.Add(newOptIn);
                }

                return obfuscatedResponse.ToJson().ToPrettyJson();
            }
        }
        #endregion
    }
}
