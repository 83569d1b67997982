using Brarito.Rental.Model.KioskClientService.TestData;

namespace Brarito.Rental.Services.KioskClientService.TestData
{
    /// <summary>
    /// Result handed to callers; both flags stay false when there was no response.
    /// </summary>
    public class IsTestDataEnabledResult : IIsTestDataEnabledResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IsTestDataEnabledResult"/> is success.
        /// </summary>
        /// <value>
        ///   <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is test data enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is test data enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsTestDataEnabled { get; set; }

        /// <summary>
        /// Creates from is test data enabled response.
        /// </summary>
        /// <param name="isTestDataEnabledResponse">The is test data enabled response.</param>
        /// <returns></returns>
        public static IIsTestDataEnabledResult CreateFromIsTestDataEnabledResponse(
            IsTestDataEnabledResponse isTestDataEnabledResponse)
        {
            // Never returns null; a missing response yields Success and IsTestDataEnabled both
            // false.
            var result = new IsTestDataEnabledResult();

            if (isTestDataEnabledResponse != null)
            {
                    result.Success = isTestDataEnabledResponse.Success;
                    result.IsTestDataEnabled = isTestDataEnabledResponse.IsTestDataEnabled;
            }

            return result;
        }
    }
}
