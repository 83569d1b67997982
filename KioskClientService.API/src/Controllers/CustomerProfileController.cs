/*
 * Accepts a kiosk customer login request from the body, forwards it to the customer profile
 * service and returns the Response part of the service result as the HTTP body.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.App.ComponentModel;
using KioskClientService.API.Services.CustomerProfile;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [Route("api/customerprofile")]
    [ApiController]
    public class CustomerProfileController : ControllerBase
    {
        /// <summary>
        /// Held as the non-generic ILogger, although the constructor receives the category-typed
        /// ILogger&lt;CustomerProfileController&gt;.
        /// </summary>
        private readonly ILogger _logger;

        private readonly ICustomerProfileService _customerProfileService;

        public CustomerProfileController(ILogger<CustomerProfileController> logger, ICustomerProfileService customerProfileService)
        {
            _logger = logger;
            _customerProfileService = customerProfileService;
        }
        
        [HttpPost("login")]
        public async Task<ActionResult<CustomerProfileKioskLoginResponse>> Login([FromBody]CustomerProfileLoginRequest request)
        {
           
            _logger?.LogInformation("CustomerProfileController.Login");
            
            var apiResponse = await _customerProfileService.Login(request);
            
            // Null-conditional access means a null service result yields an ObjectResult wrapping
            // null rather than an exception; no status code is set here.
            return new ObjectResult(apiResponse?.Response);
        }
    }
}
