/*
 * Produces accrual and redemption point estimates and account updates for loyalty. It either
 * forwards the request to the proxy API or builds a simulated response from test-data settings.
 * Each public method first calls GetUseTestData with a category and a LiveCall key. In test mode,
 * GetTestDataValue reads the individual settings as raw strings. The loyalty simulation also asks
 * the engine API for the test cart items, and builds one estimate for each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.KioskEngineApi;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Loyalty
{
	internal class LoyaltyService : ILoyaltyService
	{
		private readonly ILogger<ILoyaltyService> _logger;
		private readonly IProxyApi _proxyApi;
		private readonly ITestDataService _testDataService;
		private readonly IKioskConfiguration _kioskConfiguration;
		private readonly IKioskEngineApiShoppingCartClient _kioskEngineApiShoppingCartClient;

		public LoyaltyService(ILogger<ILoyaltyService> logger,
			IProxyApi proxyApi,
			ITestDataService testDataService,
			IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
			IKioskEngineApiShoppingCartClient kioskEngineApiShoppingCartClient)
		{
			_logger = logger;
			_proxyApi = proxyApi;
			_testDataService = testDataService;
			_kioskConfiguration = optionsSnapshotKioskConfiguration;
			_kioskEngineApiShoppingCartClient = kioskEngineApiShoppingCartClient;
		}

		/// <summary>
		/// Uses the simulated accrual response when test mode is on for the loyalty category;
		/// otherwise it returns the proxy's response unchanged.
		/// </summary>
		public async Task<APIResponse<ServerLoyaltyResponse>> EstimateAccrualAsync(CartPayload payload)
		{
			if (await GetUseTestData(Constants.TestData.LoyaltyService.LiveCall, Constants.TestData.LoyaltyService.CategoryName))
			{
				return await GetTestDataServerLoyaltyResponse(payload, LoyaltyEstimateType.Accrual);
			}
			
			var response = await _proxyApi.EstimateAccrualAsync(payload);

			return response;
		}

		/// <summary>
		/// Builds the simulated response in two steps: the status and error first, then the
		/// per-item points. Both steps write into the same APIResponse object.
		/// </summary>
		private async Task<APIResponse<ServerLoyaltyResponse>> GetTestDataServerLoyaltyResponse(CartPayload payload, LoyaltyEstimateType loyaltyEstimateType)
		{
			var apiResponse = new APIResponse<ServerLoyaltyResponse>(null, _logger);

			// The HTTP response is seeded with InternalServerError; only a test value that parses
			// as true switches the status to OK below.
			apiResponse.HttpResponse = new HttpResponseMessage() { StatusCode = HttpStatusCode.InternalServerError };
			apiResponse.Response = new ServerLoyaltyResponse();

			await GetTestDataLoyaltyResponseStatusCode(apiResponse, loyaltyEstimateType);
			await GetTestDataLoyaltyResponseItemEstimations(apiResponse.Response, loyaltyEstimateType);

			return apiResponse;
		}

		/// <summary>
		/// Reads the SimulateAccrualSuccess setting for both estimate types. Missing or unparsable
		/// text leaves the status unchanged.
		/// </summary>
		private async Task GetTestDataLoyaltyResponseStatusCode(APIResponse<ServerLoyaltyResponse> apiResponse, LoyaltyEstimateType loyaltyEstimateType)
		{
			if (bool.TryParse(await GetTestDataValue(Constants.TestData.LoyaltyService.SimulateAccrualSuccess, Constants.TestData.LoyaltyService.CategoryName), out var value))
			{
				if (value)
				{
					apiResponse.StatusCode = HttpStatusCode.OK;
				}
			}

			// When the status is not OK, the configured error code is mapped to a message for the
			// matching estimate type. For example, an AccrualError of "(EA001)" gives "Account not
			// found". Any code that is not listed leaves Error unset.
			if (apiResponse.StatusCode != HttpStatusCode.OK)
			{
				switch (loyaltyEstimateType)
				{
					case LoyaltyEstimateType.Accrual:
						switch (await GetTestDataValue(Constants.TestData.LoyaltyService.AccrualError, Constants.TestData.LoyaltyService.CategoryName))
						{
							case Constants.AccrualValues.AccountNotFoundErrorCode:
								apiResponse.Response.Error = Constants.AccrualValues.AccountNotFound;
								break;
							case Constants.AccrualValues.LoyalytErrorCode:
								apiResponse.Response.Error = Constants.AccrualValues.LoyaltyError;
								break;
						}
						break;
					case LoyaltyEstimateType.Redemption:
						switch (await GetTestDataValue(Constants.TestData.LoyaltyService.RedemptionError, Constants.TestData.LoyaltyService.CategoryName))
						{
							case Constants.RedemptionValues.AccountNotFoundErrorCode:
								apiResponse.Response.Error = Constants.RedemptionValues.AccountNotFound;
								break;
							case Constants.RedemptionValues.LoyalytErrorCode:
								apiResponse.Response.Error = Constants.RedemptionValues.LoyaltyError;
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Builds one ItemEstimation for each engine test cart item, using per-product overrides
		/// from test data and falling back to default point values.
		/// </summary>
		private async Task GetTestDataLoyaltyResponseItemEstimations(ServerLoyaltyResponse response, LoyaltyEstimateType loyaltyEstimateType)
		{
			// Defaults of 1000 accrual and 2000 redemption points apply unless the test values
			// parse as integers.
			int defaultAccrualValue = 1000;
			if (int.TryParse(await GetTestDataValue(Constants.TestData.LoyaltyService.DefaultAccrualValue, Constants.TestData.LoyaltyService.CategoryName), out var accrualValue))
			{
				defaultAccrualValue = accrualValue;
			}

			int defaultRedemptionValue = 2000;
			if (int.TryParse(await GetTestDataValue(Constants.TestData.LoyaltyService.DefaultRedemptionValue, Constants.TestData.LoyaltyService.CategoryName), out var redemptionValue))
			{
				defaultRedemptionValue = redemptionValue;
			}

			var savedLoyaltyTestAccrualRedemptions = new List<LoyaltyTestAccrualRedemption>();

			var loyaltySavedProductValues = await GetTestDataValue(Constants.TestData.LoyaltyService.ShoppingCartItems, Constants.TestData.LoyaltyService.CategoryName);
			// ShoppingCartItems holds a JSON list of LoyaltyTestAccrualRedemption entries. If the
			// JSON is malformed, the catch below leaves the list empty, so every product falls
			// back to the defaults.
			if (!String.IsNullOrEmpty(loyaltySavedProductValues))
			{
				try
				{
					savedLoyaltyTestAccrualRedemptions = JsonConvert.DeserializeObject<List<LoyaltyTestAccrualRedemption>>(loyaltySavedProductValues);
				}
				catch
				{
					// do nothing
				}
			}

			var loyaltyTestShoppingCartItems = await _kioskEngineApiShoppingCartClient.GetLoyaltyTestShoppingCartItems();
			// A null list from the engine client adds no items, and the same goes for an empty
			// one.
			if (loyaltyTestShoppingCartItems != null)
			{
				foreach (var eachLoyaltyTestShoppingCartItem in loyaltyTestShoppingCartItems)
				{
					// Only the first saved entry with a matching ProductId is used. For example,
					// with saved {ProductId 5, AccrualPoints 300} and cart products 5 and 7, an
					// accrual estimate gives 5→300 and 7→1000.
					var savedLoyaltyTestAccrualRedemption = savedLoyaltyTestAccrualRedemptions.FirstOrDefault(x => x.ProductId == eachLoyaltyTestShoppingCartItem.ProductId);
					int accrualPoints = savedLoyaltyTestAccrualRedemption != null ? savedLoyaltyTestAccrualRedemption.AccrualPoints : defaultAccrualValue;
					int redemptionPoints = savedLoyaltyTestAccrualRedemption != null ? savedLoyaltyTestAccrualRedemption.RedemptionPoints : defaultRedemptionValue;
					response.Items.Add(new ItemEstimation
					{
						ProductId = eachLoyaltyTestShoppingCartItem.ProductId
						, Points = loyaltyEstimateType == LoyaltyEstimateType.Accrual ? accrualPoints : redemptionPoints
					});
				}
			}
		}


		/// <summary>
		/// The redemption counterpart of EstimateAccrualAsync, using the same LiveCall switch in
		/// the loyalty category.
		/// </summary>
		public async Task<APIResponse<ServerLoyaltyResponse>> EstimateRedemptionAsync(CartPayload payload)
		{
			if (await GetUseTestData(Constants.TestData.LoyaltyService.LiveCall, Constants.TestData.LoyaltyService.CategoryName))
			{
				return await GetTestDataServerLoyaltyResponse(payload, LoyaltyEstimateType.Redemption);
			}

			var response = await _proxyApi.EstimateRedemptionAsync(payload);
			return response;
		}



		/// <summary>
		/// Checks test mode against the personalization category rather than the loyalty one.
		/// </summary>
		public async Task<UpdateAccountResponse> UpdateAccountAsync(UpdateAccountPayload payload)
		{
			if (await GetUseTestData(Constants.TestData.PersonalizationService.LiveCall, Constants.TestData.PersonalizationService.CategoryName))
			{
				return await GetTestDataUpdateAccountResponse(payload);
			}

			// MessageId and KioskId are echoed from the payload before the proxy result is copied
			// in, so they are set even when the call throws.
			var result = new UpdateAccountResponse()
			{
				MessageId = payload.MessageId
				, KioskId = payload.KioskId
			};

			try
			{
				result.CopyFromApiResponse(await _proxyApi.UpdateAccountAsync(payload));
			}
			catch (Exception ex)
			{
				_logger.LogCritical(ex, "LoyaltyService.UpdateAccountAsync -> Exception updating account!");
				result.StatusCode = System.Net.HttpStatusCode.InternalServerError;
				// The error text is the enum name, "InternalServerError", not the exception
				// message.
				result.Error = System.Net.HttpStatusCode.InternalServerError.ToString();
			}

			return result;
		}

		/// <summary>
		/// Returns status OK with fields taken straight from test data. Error is whatever the
		/// UpdateAccountError setting holds, so an OK response can still carry an error string.
		/// </summary>
		private async Task<UpdateAccountResponse> GetTestDataUpdateAccountResponse(UpdateAccountPayload payload)
		{
			var updateAccountResponse = new UpdateAccountResponse()
			{
				StatusCode = HttpStatusCode.OK,
				Error = await GetTestDataValue(Constants.TestData.PersonalizationService.UpdateAccountError, Constants.TestData.PersonalizationService.CategoryName),
				CustomerProfileNumber = await GetTestDataValue(Constants.TestData.PersonalizationService.CustomerProfileNumber, Constants.TestData.PersonalizationService.CategoryName),
				MobilePhoneNumber = await GetTestDataValue(Constants.TestData.PersonalizationService.MobilePhoneNumber, Constants.TestData.PersonalizationService.CategoryName),
				TempPassword = await GetTestDataValue(Constants.TestData.PersonalizationService.TempPassword, Constants.TestData.PersonalizationService.CategoryName)
			};

			return updateAccountResponse;
		}

		/// <summary>
		/// Returns true, meaning use test data, only when the configuration enables test data, the
		/// read succeeds, and the LiveCall property value is false. A true, missing or null value
		/// means the live call is made.
		/// </summary>
		private async Task<bool> GetUseTestData(string liveCallPropertyName, string categoryName)
		{
			if (_kioskConfiguration?.TestData?.TestDataEnabled == true)
			{
				var readTestDataResponse = await _testDataService?.ReadTestDataValueAsync(categoryName, liveCallPropertyName);
				if (readTestDataResponse?.Success == true)
				{
					var value = readTestDataResponse.GetPropertyValue<bool?>();
					return value == false;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the raw property string, or null when the read result is null, leaving parsing
		/// to the caller.
		/// </summary>
		private async Task<string> GetTestDataValue(string propertyName, string categoryName)
		{
			var readTestDataResponse = await _testDataService?.ReadTestDataValueAsync(categoryName, propertyName);
			return readTestDataResponse?.PropertyValue;
		}


		/// <summary>
		/// The shape of each entry in the ShoppingCartItems JSON test value.
		/// </summary>
		public class LoyaltyTestAccrualRedemption
		{
			public long ProductId { get; set; }
			public string Name { get; set; } // not actually used, but could be helpful
			public int AccrualPoints { get; set; }
			public int RedemptionPoints { get; set; }
		}

		public static class Constants
		{
			public class TestData
			{
				public class LoyaltyService
				{
					public const string CategoryName = "ProxyServiceLoyalytService";
					public const string LiveCall = "LoyaltyService.LiveCall";
					public const string SimulateAccrualSuccess = "LoyaltyService.SimulateAccrualSuccess";
					public const string AccrualError = "LoyaltyService.AccrualError";
					public const string SimulateRedemptionSuccess = "LoyaltyService.SimulateRedemptionSuccess";
					public const string RedemptionError = "LoyaltyService.RedemptionError";
					public const string DefaultAccrualValue = "LoyaltyService.DefaultAccrualValue";
					public const string DefaultRedemptionValue = "LoyaltyService.DefaultRedemptionValue";
					public const string ShoppingCartItems = "LoyaltyService.ShoppingCartItems";
				}
				public class PersonalizationService
				{
					public const string CategoryName = "ProxyServicePersonalizationService";
					public const string LiveCall = "PersonalizationService.LiveCall";
					public const string UpdateAccountError = "PersonalizationService.UpdateAccountError";
					public const string MobilePhoneNumber = "PersonalizationService.MobilePhoneNumber";
					public const string CustomerProfileNumber = "PersonalizationService.CustomerProfileNumber";
					public const string TempPassword = "PersonalizationService.TempPassword";
				}
			}


			/// <summary>
			/// Error codes that are matched against the AccrualError test value, each paired with
			/// the message it produces.
			/// </summary>
			public class AccrualValues
			{
				public const string NoContentErrorCode = "(EA000)";

				public const string AccountNotFound = "Account not found";
				public const string AccountNotFoundErrorCode = "(EA001)";

				public const string LoyaltyError = "Loyalty error";
				public const string LoyalytErrorCode = "(EA002)";

				public const string CommunicationErrorCode = "(EA003)";
			}

			/// <summary>
			/// Redemption versions of the accrual codes, matched against the RedemptionError test
			/// value.
			/// </summary>
			public class RedemptionValues
			{
				public const string NoContentErrorCode = "(ER000)";

				public const string AccountNotFound = "Account not found";
				public const string AccountNotFoundErrorCode = "(ER001)";

				public const string LoyaltyError = "Loyalty error";
				public const string LoyalytErrorCode = "(ER002)";

				public const string CommunicationErrorCode = "(ER003)";
			}

		}

		/// <summary>
		/// Chooses which point value and which error setting the simulation uses.
		/// </summary>
		private enum LoyaltyEstimateType
		{
			Accrual,
			Redemption
		}
	}
}
