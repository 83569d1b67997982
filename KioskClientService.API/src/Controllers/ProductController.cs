/*
 * Serves product catalog lookups by title ids and removes a single title from the catalog cache.
 * Each request goes to IProductCatalogService, and its response is converted with ToObjectResult.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProductCatalog;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.AspNetCore.Mvc;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/product")]
    public class ProductController : ControllerBase
    {
        private readonly IProductCatalogService _service;

        public ProductController(IProductCatalogService service)
        {
            _service = service;
        }

        /// <summary>
        /// The whole request body is handed to the service unchanged. 404 and 500 are declared
        /// because the service response, not this action, determines the result.
        /// </summary>
        [HttpPost("bytitleids")]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        [ProducesResponseType(typeof(ProductByTitleIdsResponse), 200)]
        public async Task<ActionResult<ProductByTitleIdsResponse>> ProductByTitleIds(ProductByTitleIdsRequest request)
        {
            var response = await _service.ProductsByTitleIds(request);

            
            return response.ToObjectResult();
        }


        /// <summary>
        /// titleid is bound from the route as a long, so a non-numeric segment is rejected before
        /// the service is called.
        /// </summary>
        [HttpPost("{titleid}/remove")]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        [ProducesResponseType(typeof(ApiBaseResponse), 200)]
        public async Task<ActionResult<ProductByTitleIdsResponse>> RemoveTitleFromCache(long titleid)
        {
            var response = await _service.RemoveTitleCache(titleid);

            return response.ToObjectResult();
        }
    }
}
