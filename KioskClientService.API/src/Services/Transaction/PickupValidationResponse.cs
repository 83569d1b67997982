/*
 * Pickup validation result listing requested, cancelled and valid reservation references, the
 * AllowRop flag, and arbitrary transaction entities.
 */
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Transaction
{
    public class PickupValidationResponse : BaseResponse
    {
        /// <summary>
        /// The only constructor sets status 200 and Success true, so any failure has to be set
        /// after construction.
        /// </summary>
        public PickupValidationResponse() : base(200)
        {
            Success = true;
        }

        public string CustomerProfileNumber { get; set; }
        public string AccountNumber { get; set; }
        
        public List<long> ReferenceNumbers { get; set; }
        public List<long> CancelledReservations { get; set; } 
        public List<long> ValidReservations { get; set; }
        public bool AllowRop { get; set; }
        public List<object> TransactionEntities { get; set; } 
    }
}
