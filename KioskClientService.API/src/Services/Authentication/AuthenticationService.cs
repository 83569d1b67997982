/*
 * Authenticates a kiosk request either through the proxy API or from canned test data. The test
 * data path is used only when test data is enabled and configured to skip the live call. That path
 * can simulate a communications failure by returning null. Otherwise it looks the username up in a
 * JSON list of per-user outcomes and turns any outcome other than Valid into an error code. On
 * both paths a null result means no response was obtained.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models.KioskModels;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly ILogger<IAuthenticationService> _logger;
        private readonly IProxyApi _proxyApi;
        private readonly ITestDataService _testDataService;
        private readonly IKioskConfiguration _kioskConfiguration;

        public AuthenticationService(ILogger<IAuthenticationService> logger, IProxyApi proxyApi,
            ITestDataService testDataService, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _logger = logger;
            _proxyApi = proxyApi;
            _testDataService = testDataService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }

        public async Task<KioskAuthenticateResponse> Authenticate(KioskAuthenticateRequest request)
        {
            var useTestData = await GetUseTestData(Constants.TestData.Authentication.LiveCall);
            KioskAuthenticateResponse result = null;

            if (useTestData)
            {
                result = await GetTestDataAuthenticationResponse(request);
            }
            else
            {
                var authenticateResult = await _proxyApi.Authenticate(request);
                // A null proxy result, or one without a Response, makes Authenticate return null.
                result = authenticateResult?.Response;
            }

            return result;
        }

        private async Task<KioskAuthenticateResponse> GetTestDataAuthenticationResponse(
            KioskAuthenticateRequest request)
        {
            _logger?.LogInformation("returning test data result");
            var response = new KioskAuthenticateResponse();

            //should we simulate communications failure
            var commStatus = await GetTestDataValue(Constants.TestData.Authentication.SimulateCommunicationsFailure);
            // Only a value that parses as true simulates the failure; a missing or unparseable
            // value falls through to the user lookup.
            if (bool.TryParse(commStatus, out bool isCommFailure))
            {
                if (isCommFailure)
                {
                    return null;
                }
            }

            //lookup user response from test data
            List<UserAuthenticationResponse> userAuthenticationReponses = null;
            var userAuthenticationResponseString =
                await GetTestDataValue(Constants.TestData.Authentication.UserAuthenticationResponses);

            // Malformed JSON is swallowed, leaving the list null, which ends in a MissingUser
            // error below.
            if (!string.IsNullOrEmpty(userAuthenticationResponseString))
            {
                try
                {
                    userAuthenticationReponses =
                        JsonConvert.DeserializeObject<List<UserAuthenticationResponse>>(
                            userAuthenticationResponseString);
                }
                catch
                {
                }
            }

            UserAuthenticationResponse userAuthenticationResponse = null;
            if (userAuthenticationReponses?.Any() == true && !string.IsNullOrEmpty(request.Username))
            {
                // Matching uses ordinal, case-sensitive string equality and takes the first entry
                // with that user name.
                userAuthenticationResponse = userAuthenticationReponses.FirstOrDefault(x => x.UserName == request.Username);
            }

            if (userAuthenticationResponse != null)
            {
                // Example: an entry with AuthenticationResponse AccountLocked adds an error with
                // code AccountLocked, so Success ends false, while Valid adds nothing and Success
                // stays true. The code is copied as written, so a value outside the enum is passed
                // through too.
                if (userAuthenticationResponse.AuthenticationResponse != Constants.AuthenticationResponse.Valid.ToString())
                {
                    response.Errors.Add(new Error()
                    {
                        Code = userAuthenticationResponse.AuthenticationResponse
                    });
                }
            }
            else
            {
                // No list, an empty list, an empty username or no matching entry all end here.
                response.Errors.Add(new Error()
                {
                    Code = Constants.AuthenticationResponse.MissingUser.ToString()
                });
            }


            // Success depends only on whether any error was added.
            response.Success = response.Errors?.Any() != true;
            return response;
        }

        /// <summary>
        /// Property names in the test data category, plus the outcome names compared as strings
        /// against the test entries.
        /// </summary>
        private class Constants
        {
            public class TestData
            {
                public const string CategoryName = "ProxyServiceAuthentication";

                public class Authentication
                {
                    public const string LiveCall = "Authentication.LiveCall";
                    public const string SimulateCommunicationsFailure = "Authentication.SimulateCommunicationsFailure";
                    public const string UserAuthenticationResponses = "Authentication.UserAuthenticationResponses";
                }
            }

            public enum AuthenticationResponse
            {
                Valid,
                MissingKiosk,
                MissingUser,
                MarketAccessDenied,
                AuthenticationFailed,
                Error,
                AccountLocked
            }
        }

        /// <summary>
        /// Shape of one entry in the user-responses JSON list; the outcome is kept as text.
        /// </summary>
        private class UserAuthenticationResponse
        {
            public string UserName { get; set; }
            public string AuthenticationResponse { get; set; }
        }

        /// <summary>
        /// Returns the raw property value as a string, or null when nothing was read.
        /// </summary>
        private async Task<string> GetTestDataValue(string propertyName)
        {
            var result =
                await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, propertyName);

            return result?.PropertyValue;
        }

        /// <summary>
        /// Returns true only when test data is enabled in the configuration, the live-call value is
        /// read successfully and it converts to false. A true, missing or unreadable value keeps
        /// the live proxy call.
        /// </summary>
        private async Task<bool> GetUseTestData(string liveCallPropertyName)
        {
            bool result = false;
            if (_kioskConfiguration?.TestData?.TestDataEnabled == true)
            {
                var liveCallResult = await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName,
                    liveCallPropertyName);
                if (liveCallResult?.Success == true)
                {
                    var liveCall = liveCallResult.GetPropertyValue<bool?>();
                    if (liveCall == false)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
