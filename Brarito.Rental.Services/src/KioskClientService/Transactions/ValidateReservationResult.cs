using Brarito.Rental.Model;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
    /// <summary>
    /// Result of a reservation check; IsValid carries the outcome, the rest comes from
    /// BaseResponse.
    /// </summary>
    public class ValidateReservationResult : BaseResponse
    {
        /// <summary>
        /// Gets/Sets whether the reservation is valid.
        /// </summary>
        public bool IsValid { get; set; }
    }
}
