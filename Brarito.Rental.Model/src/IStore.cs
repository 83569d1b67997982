/*
 * Gives a store's id, address parts, due time and market names; all are settable strings except
 * the integer Id.
 */
namespace Brarito.Rental.Model
{
    public interface IStore
    {
        int Id { get; set; }

        string City { get; set; }

        string State { get; set; }

        string ZipCode { get; set; }

        string DueTime { get; set; }

        string Address { get; set; }

        string MarketName { get; set; }

        string KaseyaMarketName { get; set; }
    }
}
