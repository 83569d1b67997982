/*
 * Exposes the kiosk pricing data over HTTP as thin pass-throughs to IPricingService, covering four
 * datasets: all pricing, rental default pricing, rental pricing by price and purchase pricing by
 * price. Each dataset has a forced refresh, a refresh-if-needed, a read and a delete. Two POST
 * endpoints price a single product or a single price level. No action keeps state or checks
 * anything itself, so whether data is reloaded, stored or removed is decided entirely by the
 * injected service.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Pricing;
using Microsoft.AspNetCore.Mvc;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/pricing")]
    public class PricingController : ControllerBase
    {
        /// <summary>
        /// Injected per controller instance; every action delegates to it and to nothing else.
        /// </summary>
        private readonly IPricingService _pricingService;

        public PricingController(IPricingService pricingService)
        {
            _pricingService = pricingService;
        }

        /// <summary>
        /// Forces a reload of every pricing dataset. An empty 200 is sent only after the awaited
        /// call finishes. An exception from the service propagates out of the action instead of
        /// becoming a body, despite the BaseResponse result type.
        /// </summary>
        [HttpPost("all/refresh")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshPricing()
        {
            await _pricingService.RefreshPricing();
            return Ok();
        }

        [HttpPost("rentaldefault/refresh")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshDefaultPricing()
        {
            await _pricingService.RefreshDefaultPricing();
            return Ok();
        }

        /// <summary>
        /// The route says rental, but the call is RefreshRentalPricingByPrice, the same dataset
        /// read by GET rental and removed by DELETE rental.
        /// </summary>
        [HttpPost("rental/refresh")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshRentalPricingbyRental()
        {
            await _pricingService.RefreshRentalPricingByPrice();
            return Ok();
        }

        [HttpPost("purchase/refresh")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshPurchasePricingByPrice()
        {
            await _pricingService.RefreshPurchasePricingByPrice();
            return Ok();
        }


        /// <summary>
        /// The refreshifneeded routes mirror the refresh routes but call the service's IfNeeded
        /// methods, so the service decides whether a reload actually happens. The caller gets 200
        /// either way and cannot tell which occurred.
        /// </summary>
        [HttpPost("all/refreshifneeded")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshAllIfNeeded()
        {
            await _pricingService.RefreshIfNeeded();
            return Ok();
        }

        [HttpPost("rentaldefault/refreshifneeded")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshDefaultPricingIfNeede()
        {
            await _pricingService.RefreshDefaultPricingIfNeeded();
            return Ok();
        }

        [HttpPost("rental/refreshifneeded")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshRentalPricingbyRentalIfNeede()
        {
            await _pricingService.RefreshRentalPricingByPriceIfNeeded();
            return Ok();
        }

        [HttpPost("purchase/refreshifneeded")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshPurchasePricingByPriceIfNeeded()
        {
            await _pricingService.RefreshPurchasdePricingByPriceIfNeeded();
            return Ok();
        }

        /// <summary>
        /// Reads return what the service produced, converted by ToObjectResult, so the HTTP result
        /// is built from the service response rather than chosen here. That is why 500 is declared
        /// beside 200.
        /// </summary>
        [HttpGet("rentaldefault")]
        [ProducesResponseType(typeof(GetRentalDefaultPricingResponse), 200)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<GetRentalDefaultPricingResponse>> GetRentalDefaultPricing()
        {
            var result = await _pricingService.GetRentalDefaultPricing();
            return result.ToObjectResult();
        }


        [HttpGet("rental")]
        [ProducesResponseType(typeof(GetRentalPricingByPriceResponse), 200)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<GetRentalPricingByPriceResponse>> GetRentalPricing()
        {
            var result = await _pricingService.GetRentalPricingByPrice();
            return result.ToObjectResult();
        }

        [HttpGet("purchase")]
        [ProducesResponseType(typeof(GetPurchasePricingByPriceResponse), 200)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<GetPurchasePricingByPriceResponse>> GetPurchasePricing()
        {
            var result = await _pricingService.GetPurchasePricingByPrice();
            return result.ToObjectResult();
        }


        /// <summary>
        /// Delete actions call the service synchronously and return 200 as soon as that call
        /// returns; nothing the service gives back is inspected.
        /// </summary>
        [HttpDelete("all")]
        [ProducesResponseType(200)]
        public ActionResult<BaseResponse> DeleteAll()
        {
            _pricingService.DeleteAllPricing();
            return Ok();
        }

        [HttpDelete("rentaldefault")]
        [ProducesResponseType(200)]
        public ActionResult<BaseResponse> DeleteRentalDefault()
        {
            _pricingService.DeleteRentalDefaultPricing();
            return Ok();
        }

        [HttpDelete("rental")]
        [ProducesResponseType(200)]
        public ActionResult<BaseResponse> DeleteRental()
        {
            _pricingService.DeleteRentalPricingByPrice();
            return Ok();
        }

        [HttpDelete("purchase")]
        [ProducesResponseType(200)]
        public ActionResult<BaseResponse> DeletePurcahse()
        {
            _pricingService.DeletePurchasePricingByPrice();
            return Ok();
        }


        /// <summary>
        /// Prices one product by passing the request body's fields positionally as product id,
        /// price level type, rental tax rate, purchase tax rate and state, so this order must match
        /// the service signature.
        /// </summary>
        [HttpPost("product")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        [ProducesResponseType(typeof(GetProductPricingResponse), 200)]
        public async Task<ActionResult<GetProductPricingResponse>> PostProductPricing(ProductPricingRequest request)
        {
            var response = await _pricingService.GetProductPricing(request.ProductId, request.PriceLevelType, request.RentalTaxRate, request.PurchaseTaxRate, request.State);
            return response.ToObjectResult();
        }

        /// <summary>
        /// Same as product pricing but with no product id: GetProductDefaultPricing prices from the
        /// price level type, tax rates and state alone.
        /// </summary>
        [HttpPost("product/pricelevel")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        [ProducesResponseType(typeof(GetProductPricingResponse), 200)]
        public async Task<ActionResult<GetProductPricingResponse>> PostProductPriceLevelPricing(ProductPriceLevelPricingRequest request)
        {
            var response = await _pricingService.GetProductDefaultPricing(request.PriceLevelType, request.RentalTaxRate, request.PurchaseTaxRate, request.State);
            return response.ToObjectResult();
        }




    }
}
