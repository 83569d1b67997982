/*
 * Lists card source types, from Swipe through EMV contact and contactless to Mobile; Unknown is
 * the default.
 */
using Newtonsoft.Json;
using Brarito.Rental.Model.KioskClientService.Transactions;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
    public enum CardSourceTypeEnum
    {
        Unknown,
        Swipe,
        EMVContact,
        QuickChip,
        MSDContactless,
        EMVContactless,
        Mobile
    }
}
