namespace Brarito.Rental.Services.KioskClientService.TestData
{
    /// <summary>
    /// Service reply saying whether the test data feature is on.
    /// </summary>
    public class IsTestDataEnabledResponse : Model.BaseResponse
    {
        /// <summary>
        /// Boolean indicates if the TestData feature is enabled.
        /// </summary>
        public bool IsTestDataEnabled { get; set; }
    }
}
