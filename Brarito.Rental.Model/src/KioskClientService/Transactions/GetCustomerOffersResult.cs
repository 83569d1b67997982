namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    public interface IGetCustomerOffersResult
    {
        bool Success { get; }
    }

    /// <summary>
    /// The kiosk client service's answer to a customer offers request.
    /// </summary>
    public class GetCustomerOffersResult : BaseResponse, IGetCustomerOffersResult
    {
    }
}
