/*
 * Gives the kiosk id, market and banner, and which used goods may be sold. It also holds a
 * settable sell-through flag and purchase price, the data path, and default and alternate culture
 * names.
 */
namespace Brarito.Rental.Model
{
    public interface IStoreManager
    {
        long KioskId { get; }

        string Market { get; }

        string Banner { get; }

        bool SellThru { get; set; }

        bool CanSellUsed { get; }

        bool CanSellUsedMovies { get; }

        bool CanSellUsedGames { get; }

        decimal PurchasePrice { get; set; }

        string ApplicationDataPath { get; }

        string GetDefaultCulture();

        string GetAlternateCulture();
    }
}
