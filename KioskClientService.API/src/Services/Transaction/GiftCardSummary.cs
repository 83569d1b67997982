/*
 * Gift card state: status, balance, and disc and game maximums. Exists defaults to true, so a new
 * summary reports an existing card until set otherwise.
 */
namespace KioskClientService.API.Services.Transaction
{
    public class GiftCardSummary
    {
        public GiftCardSummary()
        {
            Exists = true;
        }

        public bool Exists { get; set; }
        public GiftCardStatus Status { get; set; }
        public decimal Balance { get; set; }
        public int MaxDiscs { get; set; }
        public int MaxGames { get; set; }
    }
}
