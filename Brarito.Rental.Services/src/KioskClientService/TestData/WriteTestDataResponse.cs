/*
 * Write reply; only its inherited Success and Errors are read.
 */
namespace Brarito.Rental.Services.KioskClientService.TestData
{
    public class WriteTestDataResponse : Model.BaseResponse
    {
    }
}
