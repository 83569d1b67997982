/*
 * Holds cached barcode products keyed by string and title caches keyed by product id.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Cache
{
    public interface ICacheDataInstance
    {
        Dictionary<string, BarcodeProduct> BarcodeProducts { get; }

        Dictionary<long, TitleCache> Titles { get; }

        TitleCache AddTitleCache(long productId);
    }
}
