/*
 * Checks a promotion code with the kiosk client service and turns the reply into a loosely typed
 * dictionary. ValidatePromotionCode builds a JSON payload and sends it through the HTTP service
 * found in ServiceLocator, using the configured promo-code timeout. It logs the raw body and
 * passes the APIResponse to ToPromoCodeValidationDictionary. That extension parses the body,
 * copies the data fields through AddDataFields and appends success or error flags, so callers read
 * keys rather than a typed result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Promotion;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Promotion
{
	internal class KioskClientServicePromotion : BaseKioskClientService, IKioskClientServicePromotion
	{
		private const string _promoCodeValidation = "api/promotion/promocodevalidation";

		public async Task<IDictionary<string, object>> ValidatePromotionCode(System.Guid guid, string code, long kioskId)
		{
			// The anonymous type's member names become the JSON field names MessageId, code and
			// kioskId.
			var validatePromotionCodePayload = new
			{
				MessageId = guid,
				code,
				kioskId
			};

			LogHelper.Instance.Log($"{nameof(KioskClientServicePromotion)}.{nameof(ValidatePromotionCode)} - POST'ing following validate promotion code payload to '{_promoCodeValidation}': {validatePromotionCodePayload.ToJson()}");

			IHttpService httpService = ServiceLocator.Instance.GetService<IHttpService>();

			// The anonymous payload is handed to the HTTP service as the request body, together
			// with the base URL and the relative validation path.
			var request = httpService.GenerateRequest(KioskClientServiceBaseUrl, _promoCodeValidation, validatePromotionCodePayload, HttpMethod.Post);

			APIResponse<PromotionCodeValidationResponse> response = await httpService.SendRequestAsync<PromotionCodeValidationResponse>(request, ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServicePromoCodeValidationTimeout);

			LogHelper.Instance.Log($"{nameof(KioskClientServicePromotion)}.{nameof(ValidatePromotionCode)} - response: {response.ResponseContent}");

			return response.ToPromoCodeValidationDictionary();
		}
	}
	internal static class PromotionCodeValidationResponseExtensions 
	{
		/// <summary>
		/// Amount, RentQty and GetQty are always added. Every other field is added only when
		/// present, and strings only when non-empty. Nested lists are copied element by element
		/// into ArrayList instances.
		/// </summary>
		private static void AddDataFields(Dictionary<string, object> result, PromotionCodeValidationResponse response)
		{
			result.Add(nameof(response.Amount), response.Amount);

			if (response.PromotionIntentCode != null)
			{
				result.Add(nameof(response.PromotionIntentCode), response.PromotionIntentCode);
			}

			if (!string.IsNullOrEmpty(response.RentFormat))
			{
				result.Add(nameof(response.RentFormat), response.RentFormat);
			}

			result.Add(nameof(response.RentQty), response.RentQty);
			result.Add(nameof(response.GetQty), response.GetQty);

			if (!string.IsNullOrEmpty(response.GetFormat))
			{
				result.Add(nameof(response.GetFormat), response.GetFormat);
			}

			if (response.CampaignTitles != null)
			{
				Dictionary<string, object> campaignTitlesDictionary = new Dictionary<string, object>();
				// Titles is always set in the nested dictionary, as an empty list when the
				// response has none, so a CampaignTitles entry always carries both Include and
				// Titles.
				campaignTitlesDictionary[nameof(response.CampaignTitles.Include)] = response.CampaignTitles.Include;

				ArrayList titles = new ArrayList();
				campaignTitlesDictionary[nameof(response.CampaignTitles.Titles)] = titles;

				if (response.CampaignTitles.Titles != null)
				{
					response.CampaignTitles.Titles.ForEach(t => titles.Add(t));
				}

				result.Add(nameof(response.CampaignTitles), campaignTitlesDictionary);
			}

			if (response.ProductTypeId != null)
			{
				result.Add(nameof(response.ProductTypeId), response.ProductTypeId);
			}

			if (response.FormatIds != null)
			{
				ArrayList formatIds = new ArrayList();
				response.FormatIds.ForEach(f => formatIds.Add(f));
				result.Add(nameof(response.FormatIds), formatIds);
			}

			if (response.ActionType != null)
			{
				result.Add(nameof(response.ActionType), response.ActionType);
			}

			if (response.AllowFullDiscount != null)
			{
				result.Add(nameof(response.AllowFullDiscount), response.AllowFullDiscount);
			}

			if (response.DefaultPromo != null)
			{
				result.Add(nameof(response.DefaultPromo), response.DefaultPromo);
			}
		}

		/// <summary>
		/// Every result starts with ServerBusy false and IsOnline true. An empty body yields no
		/// data fields and, on failure, an error Code of null. For example, a successful reply with
		/// no body gives just those two keys plus Success true and HasErrors false.
		/// </summary>
		public static Dictionary<string, object> ToPromoCodeValidationDictionary(this APIResponse<PromotionCodeValidationResponse> response)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			result.Add("ServerBusy", false);
			result.Add("IsOnline", true);

			PromotionCodeValidationResponse responseData = string.IsNullOrEmpty(response.ResponseContent) ? null : JsonConvert.DeserializeObject<PromotionCodeValidationResponse>(response.ResponseContent);

			// Data fields, when a body is present, are added before the success flags whether or
			// not the status was successful.
			if (responseData != null)
			{
				AddDataFields(result, responseData);
			}

			if (response.IsSuccessStatusCode)
			{
				result.Add("Success", true);
				result.Add("HasErrors", false);
			}
			else
			{
				// A failure adds a single-entry Errors list. With a body whose Error field is X,
				// that entry is a dictionary holding Code X.
				result.Add("Success", false);
				result.Add("HasErrors", true);

				Dictionary<string, object> error = new Dictionary<string, object>();
				error.Add("Code", responseData?.Error);
				result.Add("Errors", new ArrayList() { error });
			}

			return result;
		}
	}
}
