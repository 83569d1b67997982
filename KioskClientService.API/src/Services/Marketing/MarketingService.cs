/*
 * Asks the proxy API for an email confirmation. When test mode is on, it instead builds the
 * response from test-data settings. A test-data helper is created once in the constructor for the
 * marketing category and its LiveCall key. Both the choice between test and live mode and every
 * simulated field are read through that helper. On the live path, the proxy's response body is
 * returned when there is one, whether the call succeeded or failed. When there is no body, a small
 * response is built from the HTTP status.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.Marketing
{
	public class MarketingService : IMarketingService
	{
		private readonly ILogger<MarketingService> _logger;
		private readonly IProxyApi _proxyApi;
		private readonly ITestDataService _testDataService;
		private readonly IKioskConfiguration _kioskConfiguration;
		private readonly ITestDataHelper _testDataHelper;
		private readonly HttpQueue.IHttpQueueService _httpQueueService;

		public MarketingService(ILogger<MarketingService> logger,
			IProxyApi proxyApi,
			ITestDataService testDataService,
			IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
			HttpQueue.IHttpQueueService httpQueueService)
		{
			_logger = logger;
			_proxyApi = proxyApi;
			_testDataService = testDataService;
			_kioskConfiguration = optionsSnapshotKioskConfiguration;
			// The helper is bound to the marketing category and LiveCall key, so later calls only
			// pass a property name and a default.
			_testDataHelper = _testDataService.GetTestDataHelper(
					Constants.TestData.CategoryName
					, Constants.TestData.MarketingService.LiveCall);
			_httpQueueService = httpQueueService;
		}

		public async Task<EmailConfirmationResponse> EmailConfirmation(EmailConfirmationPayload payload)
		{
			if (await _testDataHelper.GetUseTestData())
			{
				return await GetTestDataEmailConfirmationResponse(payload);
			}

			var APIResponse = await _proxyApi.EmailConfirmation(payload);
			if (APIResponse.IsSuccessStatusCode)
			{
				return APIResponse.Response;
			}

			// A failure with no body still returns a response, carrying the payload's MessageId
			// and the numeric HTTP status, for example 404.
			if (APIResponse.Response == null)
			{
				return new EmailConfirmationResponse()
				{
					MessageId = payload.MessageId
					, StatusCode = (int)APIResponse.StatusCode
				};
			}

			// A failure with a body returns that body as is, error details included.
			return APIResponse.Response;
		}

		private async Task<EmailConfirmationResponse> GetTestDataEmailConfirmationResponse(EmailConfirmationPayload payload)
		{
			var emailConfirmationResponse = new EmailConfirmationResponse();

			// general communication failure
			if (await _testDataHelper.GetTestDataValue(Constants.TestData.MarketingService.CommunicationFailure, false) == true)
			{
				emailConfirmationResponse.StatusCode = 500;
				return emailConfirmationResponse;
			}

			// Each field falls back to the given default, for example DoNotShow or false, when its
			// test value is not set.
			emailConfirmationResponse.ConfirmationStatus = await _testDataHelper.GetTestDataValue<ConfirmationStatus>(Constants.TestData.MarketingService.ConfirmationStatus, ConfirmationStatus.DoNotShow);
			emailConfirmationResponse.CustomerProfileNumber = await _testDataHelper.GetTestDataValue<string>(Constants.TestData.MarketingService.CustomerProfileNumber, null);
			emailConfirmationResponse.MobilePhoneNumber = await _testDataHelper.GetTestDataValue<string>(Constants.TestData.MarketingService.MobilePhoneNumber, null);
			emailConfirmationResponse.EmailVerified = await _testDataHelper.GetTestDataValue<bool?>(Constants.TestData.MarketingService.EmailVerified, null);
			emailConfirmationResponse.PromptForPerks = await _testDataHelper.GetTestDataValue<bool>(Constants.TestData.MarketingService.PromptForPerks, false);
			emailConfirmationResponse.PromptForEarlyId = await _testDataHelper.GetTestDataValue<bool>(Constants.TestData.MarketingService.PromptForEarlyId, false);
			emailConfirmationResponse.TextClubEnabled = await _testDataHelper.GetTestDataValue<bool>(Constants.TestData.MarketingService.TextClubEnabled, false);

			// Reaching this point means no failure was simulated, so the response is marked 200
			// and successful.
			emailConfirmationResponse.StatusCode = 200;
			emailConfirmationResponse.Success = true;

			return emailConfirmationResponse;
		}

		private static class Constants
		{
			public class TestData
			{
				public const string CategoryName = "ProxyServiceMarketingService";

				public class MarketingService
				{
					public const string LiveCall = "MarketingService.LiveCall";
					public const string CommunicationFailure = "MarketingService.CommunicationFailure";
					public const string ConfirmationStatus = "MarketingService.ConfirmationStatus";
					public const string CustomerProfileNumber = "MarketingService.CustomerProfileNumber";
					public const string MobilePhoneNumber = "MarketingService.MobilePhoneNumber";
					public const string EmailVerified = "MarketingService.EmailVerified";
					public const string PromptForPerks = "MarketingService.PromptForPerks";
					public const string PromptForEarlyId = "MarketingService.PromptForEarlyId";
					public const string TextClubEnabled = "MarketingService.TextClubEnabled";
				}
			}
		}
	}
}
