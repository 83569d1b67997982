/*
 * Implements IPersonalizationService by capturing four injected services at construction: a
 * logger, the store service, the test data service and the HTTP service.
 */
using Microsoft.Extensions.Logging;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.TestData;
using System.ComponentModel.Design;

namespace KioskClientService.API.Services.Personalization
{
    public class PersonalizationService : IPersonalizationService
    {
        private readonly ILogger<IPersonalizationService> _logger;
        private readonly IStoreService _storeService;
        private readonly ITestDataService _testDataService;
        private readonly IHttpService _httpService;

        /// <summary>
        /// Dependency injection supplies each argument, and each is stored as given with no null
        /// check.
        /// </summary>
        public PersonalizationService(ILogger<IPersonalizationService> logger, ITestDataService testDataService, IStoreService storeService, IHttpService httpService)
        {
            _logger = logger;
            _testDataService = testDataService;
            _storeService = storeService;
            _httpService = httpService;
        }
    }
}
