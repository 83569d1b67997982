/*
 * Looks up product pages by title id. A request carries a list of title ids, and the response a
 * list of Product entries, each pairing a TitleId with a ProductPage string.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Product
{
    public interface IKioskClientServiceProduct
    {
        IProductByTitleIdsResponse ProductsByTitleIds(IProductByTitleIdsRequest request);
    }

    public interface IProductByTitleIdsRequest
    {
        List<long> TitleIds { get; }
    }

    public interface IProductByTitleIdsResponse
    {
        List<Product> Products { get; }
    }

    public class Product
    {
        public long TitleId { get; set; }

        public string ProductPage { get; set; }
    }
}
