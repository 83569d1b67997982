namespace Brarito.Rental.Services.KioskClientService.TestData
{
    /// <summary>
    /// Service reply carrying one test data value as text.
    /// </summary>
    public class ReadTestDataResponse: Model.BaseResponse
    {
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        /// <value>
        /// The property value.
        /// </value>
        public string PropertyValue { get; set; }
    }
}
