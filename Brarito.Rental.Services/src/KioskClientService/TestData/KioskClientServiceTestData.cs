/*
 * Calls the test data API of the kiosk client service to check whether test data is enabled and to
 * read or write a named property within a category. Each method builds a URL from the inherited
 * base URL, runs ExecuteWebRequest with a short 500 timeout, and logs the wrapper under the class
 * name. It then turns the response into a result through that result type's static factory. When
 * the response is missing, GetIsTestDataEnabled yields a result with both flags false, while the
 * read and write factories return null.
 */
using System;
using Brarito.Rental.Model.KioskClientService.TestData;

namespace Brarito.Rental.Services.KioskClientService.TestData
{
    public class KioskClientServiceTestData : BaseKioskClientService, IKioskClientServiceTestData
    {
        #region Constructor

        /// <summary>
        /// Path segment shared by all three endpoints.
        /// </summary>
        private const string _controllerPrefix = "api/testdata";

        #endregion
        #region Public methods

        /// <summary>
        /// Gets is test data enabled.
        /// </summary>
        /// <returns></returns>
        public IIsTestDataEnabledResult GetIsTestDataEnabled()
        {
            // The short 500 timeout means a slow service reports failure quickly instead of
            // blocking the caller.
            var result = ExecuteWebRequest<IsTestDataEnabledResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/istestdataenabled"), method: "GET", timeout: 500);
            LogResponse(nameof(KioskClientServiceTestData),result);
            return IsTestDataEnabledResult.CreateFromIsTestDataEnabledResponse(result.Response);
        }

        /// <summary>
        /// Reads the property value.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public IReadTestDataValueResult ReadPropertyValue(string category, string propertyName)
        {
            var result = ExecuteWebRequest<ReadTestDataResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/readpropertyvalue?category={category}&propertyName={propertyName}"), method: "GET", timeout: 500);
            LogResponse(nameof(KioskClientServiceTestData),result);
            // The ?. lets a null wrapper reach the factory as null, and the factory then returns
            // null.
            return ReadTestDataValueResult.CreateFromReadTestDataResponse(result?.Response);
        }

        /// <summary>
        /// Writes the property value.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <returns></returns>
        public IWriteTestDataValueResult WritePropertyValue(string category, string propertyName, string propertyValue)
        {
            // All three values are sent in the query string of this POST.
            var result = ExecuteWebRequest<WriteTestDataResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_controllerPrefix}/writepropertyvalue?category={category}&propertyName={propertyName}&propertyValue={propertyValue}"), method: "POST", timeout: 500);
            LogResponse(nameof(KioskClientServiceTestData),result);
            // The caller gets null, not a failed result, when there is no response.
            return WriteTestDataValueResult.CreateFromWriteTestDataResponse(result?.Response);
        }

        #endregion
    }
}
