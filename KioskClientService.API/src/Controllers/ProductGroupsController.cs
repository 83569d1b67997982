/*
 * Serves two product-group features: more-like-this recommendations for a group id, and the group
 * sort order. The sort order can be read, refreshed, conditionally refreshed or deleted through
 * IProductGroupSortOrderService. Recommendations are read synchronously and refreshed in the
 * background, while the sort-order actions await the service and map an absent or empty order to
 * 404.
 */
using System.Linq;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProductGroup;
using KioskClientService.API.Services.Products.MoreLikeThis;
using Microsoft.AspNetCore.Mvc;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/productgroups")]
    public class ProductGroupsController : ControllerBase
    {
        private readonly IMoreLikeThisService _moreLikeThisService;
        private readonly IProductGroupSortOrderService _productGroupOrderService;


        public ProductGroupsController(IMoreLikeThisService moreLikeThisService, IProductGroupSortOrderService productGroupOrderService)
        {
            _moreLikeThisService = moreLikeThisService;
            _productGroupOrderService = productGroupOrderService;
        }

        [HttpGet("{id}/morelikethis")]
        public ActionResult<GetMoreLikeThisResponse> MoreLikeThis(long id)
        {
            // The order of the checks matters. Any error yields 500 with the full response even
            // when the results are empty, and only an error-free empty result becomes 404. For
            // example, one error and zero items gives 500, no errors and zero items gives 404, and
            // no errors and three items gives 200.
            var response = _moreLikeThisService.GetMLT(id);

            if (response.Errors.Any())
            {
                return StatusCode(500, response);
            }
            
            if(!response.MoreLikeThis.Any())
            {
                return NotFound(response);
            }

            return response;
        }

        [HttpPost("morelikethis/refresh")]
        public async Task<ActionResult<BaseResponse>> CacheMoreLikeThisTitle([FromBody] ScrubbedProductGroupIds productGroupIds)
        {
            // The refresh is started on the thread pool and the task is not awaited. The caller
            // gets 200 straight away, before the refresh completes, and neither its outcome nor an
            // exception from it reaches the response.
            var task = Task.Run(async () => await _moreLikeThisService.RefreshMoreLikeThisAsync(productGroupIds));
            
            return Ok();
        }

        [HttpGet("sortorder")]
        [ProducesResponseType(typeof(GetSortOrderResponse), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<GetSortOrderResponse>> GetProductGroupSortOrder()
        {
            var sortOrder = await _productGroupOrderService.GetSortOrder();

            // A null order and an order with no entries are both treated as not found; only a
            // non-empty order is wrapped in GetSortOrderResponse.
            if (sortOrder == null || sortOrder.SortOrders.Count == 0)
            {
                return NotFound();
            }
           
            return new OkObjectResult(new GetSortOrderResponse {ProductGroupSortOrder = sortOrder});
        }

        [HttpPost("sortorder/refresh")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshSortOrder()
        {
            await _productGroupOrderService.RefreshSortOrder();
            return Ok();
        }

        [HttpPost("sortorder/refreshifneeded")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshSortOrderIfNeeded()
        {
            // The service decides whether a reload is needed; 200 is returned in either case.
            await _productGroupOrderService.RefreshIfNeeded();
            return Ok();
        }

        [HttpDelete("sortorder")]
        [ProducesResponseType(200)]
        public ActionResult<BaseResponse> DeleteSortOrder()
        {
            _productGroupOrderService.DeleteSortOrder();
            return Ok();
        }

    }
}
