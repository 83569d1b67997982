/*
 * Wraps a test data service for one fixed category. It answers whether callers should use stored
 * test data instead of live calls, and it reads typed values with a fallback. Both methods read
 * through the service, which returns values only while test data is enabled.
 */
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.TestData
{
    public class TestDataHelper : ITestDataHelper
    {
        private readonly ITestDataService _testDataService;
        private readonly string _category;
        private readonly string _liveCallPropertyName;

        public TestDataHelper(ITestDataService testDataService, string category, string liveCallPropertyName)
        {
            _testDataService = testDataService;
            _category = category;
            _liveCallPropertyName = liveCallPropertyName;
        }

        /// <summary>
        /// Returns true only when test data is enabled and the live-call property reads as false. A
        /// missing, unparsable or true value leaves the result false, so live calls remain the
        /// default.
        /// </summary>
        public async Task<bool> GetUseTestData()
        {
            var result = false;
            var dataEnabledResponse = await _testDataService.GetIsTestDataEnabledAsync();

            if (dataEnabledResponse?.IsTestDataEnabled == true)
            {
                var liveCallValueResponse =
                    _testDataService != null
                        ? await _testDataService?.ReadTestDataValueAsync(_category, _liveCallPropertyName)
                        : null;

                if (liveCallValueResponse?.Success == true)
                {
                    if (liveCallValueResponse.GetPropertyValue<bool?>() == false)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns defaultValue when the stored string is null or empty, for example when the
        /// property was never written or test data is disabled. Otherwise the string is converted
        /// through GetPropertyValue.
        /// </summary>
        public async Task<T> GetTestDataValue<T>(string propertyName, T defaultValue)
        {
            var testDataValueResponse = _testDataService != null
                                        ? await _testDataService?.ReadTestDataValueAsync(_category, propertyName)
                                        : null;

            if (String.IsNullOrEmpty(testDataValueResponse.PropertyValue))
            {
                return defaultValue;
            }

            return testDataValueResponse.GetPropertyValue<T>();
        }
    }
}
