/*
 * Wraps the kiosk client service's product-group endpoints under api/productgroups. One call
 * fetches related product-group ids, one queues a refresh of that related data, and one reads the
 * product-group sort order. GetMoreLikeThis and GetSortOrder block on ExecuteWebRequest and log
 * the reply. RefreshAllMLTData hands its POST to the thread pool and returns at once. The two
 * small response classes shape the JSON by adding a payload field to BaseResponse.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Products;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.KioskClientService.Products
{
	public class GetMoreLikeThisResponse : BaseResponse
	{
		public List<long> MoreLikeThis { get; set; }
	}

	public class GetSortOrderResponse : BaseResponse
	{
		public ProductGroupSortOrder ProductGroupSortOrder { get; set; }
	}

	public class KioskClientServiceProductGroups : BaseKioskClientService, IKioskClientServiceProductGroups
	{
		private const string _controllerPrefix = "api/productgroups";

		public List<long> GetMoreLikeThis(long productGroupId)
		{
			List<long> result = new List<long>();

			// An id of zero or below skips the call and returns the empty list. A call that is
			// made can instead return null when the response or its payload is missing.
			if (productGroupId > 0)
			{
				LogHelper.Instance.Log($"Getting more like this for productGroupId: {productGroupId}");

				var response = ExecuteWebRequest<GetMoreLikeThisResponse>(new System.Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/{productGroupId}/morelikethis"), null, "GET", 500);
				LogResponse(nameof(KioskClientServiceProductGroups), response);
				result = response?.Response?.MoreLikeThis;
			}
			else
			{
				LogHelper.Instance.Log($"Not making KCS call to get more like this because given productGroupId was less than 1. Given ProductGroupId: {productGroupId}");
			}

			return result;
		}

		public void RefreshAllMLTData(List<long> productGroupIds)
		{
			// The caller never awaits this task, so neither the outcome nor any exception from the
			// request reaches it. The id list is sent as the POST body.
			Task.Run(() => ExecuteWebRequest<BaseResponse>(new System.Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/morelikethis/refresh"), productGroupIds, "POST", 180000));
		}

		public ProductGroupSortOrder GetSortOrder()
		{
			LogHelper.Instance.Log($"KCS ProductGroups.GetSortOrder");

			var response = ExecuteWebRequest<GetSortOrderResponse>(new System.Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/sortorder"), null, "GET", 500);
			LogResponse("KCS ProductGroups.GetSortOrder", response);

			// Three cases each log and return null: no response at all, an unsuccessful status
			// (logged with its code), or a successful reply that carries no sort order.
			if (response == null || response.Response == null)
			{
				LogHelper.Instance.Log($"KCS.GetSortOrder returned null");
				return null;
			}

			if (!response.Response.Success)
			{
				LogHelper.Instance.Log($"KCS.GetSortOrder not ok {response.Response.StatusCode}");
				return null;
			}

			var result = response?.Response?.ProductGroupSortOrder;

			if (result == null)
			{
				LogHelper.Instance.Log("KCS.GetSortOrder ProductGroupSortOrder is null");
				return null;
			}

			LogHelper.Instance.Log($"KCS SortOrderTest Retrieved Type: {result.SortOrderType}, Count: {result.SortOrders?.Count}");

			return result;
		}
	}
}
