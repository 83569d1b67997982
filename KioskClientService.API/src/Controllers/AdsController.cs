/*
 * Exposes ad endpoints under api/ads that pass each request to the injected ad service and turn
 * its result into an HTTP response. The single-ad, proof-of-play and expire actions build a
 * dynamic object with the GetBaseResponse helper. The StatusCode field on that object also becomes
 * the HTTP status. Preload and cache instead hand the service result to ToObjectResult.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Filters;
using KioskClientService.API.Services.Ads;
using KioskClientService.API.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [Route("api/ads")]
    [ApiController]
    public class AdsController : ControllerBase
    {
        private readonly ILogger _logger;
        private readonly IAdService _adService;
        
        public AdsController(ILogger<AdsController> logger, IAdService adService)
        {
            _logger = logger;
            _adService = adService;
        }

        [HttpGet]
        public async Task<ActionResult<GetAdResponse>> GetAd(AdLocation location)
        {
            var response = await _adService.GetAd(new GetAdRequest
            {
                AdLocation = location
            });

            // Base fields and ad fields are set on one dynamic object, so they serialize side by
            // side as a single flat response body.
            dynamic expando = GetBaseResponse(response);
            expando.AdLocation = response.AdLocation;
            expando.AdvertisementId = response.AdvertisementId;
            expando.AssetPath = response.AssetPath;
            expando.Height = response.Height;
            expando.MimeType = response.MimeType;
            expando.Width = response.Width;

            // GetBaseResponse always sets StatusCode, so the HTTP status matches the code the
            // service reported, or 500 when it reported none.
            return new ObjectResult(expando)
            {
                StatusCode = expando?.StatusCode
            };
        }

        [HttpPost]
        [Route("preload")]
        public async Task<ActionResult<List<GetAdsResponse>>> PostPreload([FromBody] List<AdLocation> locations)
        {
            // The requested locations are joined with commas, so a request for two locations logs
            // both of their names in one line.
            _logger?.LogInformation($"AdController.Preload - {string.Join(',', locations)}");

            var response = await _adService.GetAds(locations, true);

            return response.ToObjectResult();
        }

        [HttpGet]
        [Route("cache")]
        public async Task<ActionResult<CacheResponse>> GetCache()
        {
            _logger?.LogInformation("AdController.GetCache");

            var response = await _adService.Cache();

            return response.ToObjectResult();
        }

        [HttpPost]
        [Route("{advertisementId}/proofofplay")]
        public async Task<ActionResult<ProofOfPlayResponse>> PostProofOfPlay(string advertisementId, [FromBody] ProofOfPlayRequest proofOfPlayRequest)
        {
            _logger?.LogInformation("AdController.PostProofOfPlay");

            var response = await _adService.PostProofOfPlay(advertisementId, proofOfPlayRequest);

            // Proof of play returns only the base fields: status code, success flag and any error.
            dynamic expando = GetBaseResponse(response);

            return new ObjectResult(expando)
            {
                StatusCode = expando.StatusCode
            };
        }

        [HttpPost]
        [Route("{advertisementId}/expire")]
        public async Task<ActionResult<ExpireResponse>> PostExpire(string advertisementId)
        {
            _logger?.LogInformation("AdController.PostExpire");

            var response = await _adService.Expire(advertisementId);

            dynamic expando = GetBaseResponse(response);

            return new ObjectResult(expando)
            {
                StatusCode = expando.StatusCode
            };
        }

        private ExpandoObject GetBaseResponse<T>(T response) where T : ApiBaseResponse
        {
            dynamic expando = new ExpandoObject();
            // A null response or a null status code both fall back to 500.
            expando.StatusCode = (int?)response?.StatusCode ?? (int)HttpStatusCode.InternalServerError;
            // Success is true only for exactly 200, so a service reply of 201 or 204 still yields
            // false, and a null response yields false with status 500.
            expando.Success = response?.StatusCode == HttpStatusCode.OK;
            // Errors is added only for a non-empty message, so when there is no error the key is
            // absent rather than an empty list.
            if (!string.IsNullOrEmpty(response?.Error))
            {
                expando.Errors = new List<Error> { new Error { Message = response.Error } };
            }

            return expando;
        }
    }
}
