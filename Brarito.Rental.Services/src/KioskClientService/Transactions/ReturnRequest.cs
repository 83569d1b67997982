using System;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
    /// <summary>
    /// A disc's return as the transaction route takes it: where it went back and whether its security read failed.
    /// </summary>
    public class ReturnRequest : MessageBase
    {
        public byte ReturnType { get; set; }
        public string Barcode { get; set; }
        public string ReturnDate { get; set; }
        public int Deck { get; set; }
        public int Slot { get; set; }
        public bool FailedSecurityRead { get; set; }

        public override string ToString()
        {
            return $"MessageId={MessageId}, KioskId={KioskId}, ReturnType={ReturnType}, Barcode={Barcode}, ReturnDate={ReturnDate}, Deck={Deck}, Slot={Slot}, FailedSecurityRead={FailedSecurityRead}";
        }
    }
}
