/*
 * A message that adds a reservation ReferenceNumber to the id fields from MessageBase.
 */
namespace Brarito.Rental.Services.KioskClientService.Transactions
{
    public class ValidateReservationRequest : MessageBase
    {
        public long ReferenceNumber { get; set; }

        public ValidateReservationRequest() { }
    }
}
