/*
 * Exposes the test data store over HTTP. Callers can write and read single property values, each
 * addressed by category and property name, and can ask whether test data is enabled. Each action
 * logs its own name, passes its query-string arguments straight to the test data service, and
 * wraps that service's response in a 200 result. The status is therefore 200 whatever the response
 * says, unless a call throws.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using KioskClientService.API.Services.TestData;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/testdata")]
    public class TestDataController : ControllerBase
    {
        private readonly ILogger _logger;
        private readonly ITestDataService _testDataService;

        public TestDataController(ILogger<TestDataController> logger, ITestDataService testDataService)
        {
            _logger = logger;
            _testDataService = testDataService;
        }

        [HttpPost()]
        [Route("writepropertyvalue")]
        public async Task<ActionResult<WriteTestDataResponse>> WritePropertyValueAsync(string category, string propertyName, string propertyValue)
        {
            _logger?.LogInformation("TestDataController.WritePropertyValue");

            var response = await _testDataService?.WriteTestDataValueAsync(category, propertyName, propertyValue);

            return Ok(response);
        }

        [HttpGet()]
        [Route("readpropertyvalue")]
        public async Task<ActionResult<ReadTestDataResponse>> ReadPropertyValueAsync(string category, string propertyName)
        {
            _logger?.LogInformation("TestDataController.ReadPropertyValueAsync");

            var response = await _testDataService?.ReadTestDataValueAsync(category, propertyName);

            return Ok(response);
        }

        [HttpGet()]
        [Route("istestdataenabled")]
        public async Task<ActionResult<IsTestDataEnabledResponse>> GetIsTestDataEnabledAsync()
        {
            _logger?.LogInformation("TestDataController.GetIsTestDataEnabledAsync");

            var response = await _testDataService?.GetIsTestDataEnabledAsync();

            return Ok(response);
        }
    }
}
