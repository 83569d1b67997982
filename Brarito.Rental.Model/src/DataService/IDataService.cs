/*
 * Reads and writes the kiosk's local data: products and browse lists, cached tables, barcodes,
 * reservations, store, subscriptions, promotions and removed-queue items. Most product lookups
 * return an ErrorList and hand their result back through an out parameter.
 */
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Local;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Reservation;

namespace Brarito.Rental.Model.DataService
{
    public interface IDataService
    {
        ProfileDataVersion ProfileDataVersion { get; }

        bool RefreshIfNeeded();

        byte[] GetImage(string name);

        /// <summary>
        /// Takes a table name with the same key and data pair that ICacheData's update methods
        /// take.
        /// </summary>
        ErrorList CacheTablesUpdate(string tableName, string key, object data);

        ErrorList CacheTablesRemove(string tableName, string key);

        /// <summary>
        /// Looks a product up by group id; GetProductGroupId gives the group id for a product.
        /// </summary>
        ErrorList GetTitleRollupProduct(long productGroupId, out IKioskProduct kioskProduct);

        IBraritoPlusPromoCampaign GetBraritoPlusPromoCampaign(int campaignId);

        ErrorList GetSubscriptionProducts(out List<ISubscriptionProduct> subscriptionProducts);

        List<IBraritoPlusSubscriptionProduct> GetBraritoPlusSubscriptionProducts();

        List<SubPlatform> GetSubPlatforms();

        /// <summary>
        /// excludeTitleRollup lets the caller control whether title rollup is left out of the
        /// lookup.
        /// </summary>
        ErrorList GetProduct(long productId, bool excludeTitleRollup, out IKioskProduct kioskProduct);

        ErrorList GetProductByBarcode(string barcode, out IKioskProduct kioskProduct);

        List<string> GetAllUnmatchedMultiDiscBarcodes();

        /// <summary>
        /// Genre and rating come as nullable ids, and the price bounds are nullable like those of
        /// BrowsePriceRangeParameter; studio, excludeTitleTypes and excludeDiscountRestriction are
        /// optional and default to null, null and false.
        /// </summary>
        ErrorList GetProducts(BrowseViewFilter browseFilter, TitleFamily titleFamily, TitleType titleType, BrowseSort browseSort, long? genreFilter, long? ratingFilter, List<long> include, List<long> exclude, bool isADAView, decimal? priceRangeLow, decimal? priceRangeHigh, out List<IKioskProduct> products, string studio = null, List<TitleType> excludeTitleTypes = null, bool excludeDiscountRestriction = false);

        /// <summary>
        /// A shorter overload with only the filter, sort and title family.
        /// </summary>
        ErrorList GetProducts(BrowseViewFilter filter, BrowseSort browseSort, TitleFamily titleFamily, out List<IKioskProduct> products);

        /// <summary>
        /// Maps each search entry to a barcode result; excludeBarcodesList is optional and defaults
        /// to null.
        /// </summary>
        List<IBarcodeForProductResult> GetBarcodesForProducts(List<ISearchBarcodeForProduct> searchProducts, List<string> excludeBarcodesList = null);

        ErrorList GetCarouselProducts(int maxCarouselItems, out List<IKioskProduct> products);

        ErrorList GetCollectionProducts(out List<IKioskProduct> products);

        bool GetIsProductThinned(long productId);

        List<long> GetCachedTitleIds();

        Title GetProductCatalogTitle(long productId);

        Dictionary<long, Title> GetProductCatalogTitles();

        List<ProductType> GetProductTypes();

        List<IReservation> GetAllReservations();

        /// <summary>
        /// Takes a hashed card id rather than a raw card number.
        /// </summary>
        List<IReservation> GetReservations(string hashedCardId);

        IReservation GetReservation(string referenceNumber);

        void DeleteReservation(string referenceNumber);

        bool SaveReservation(IReservation reservation);

        Store GetStore();

        /// <summary>
        /// Overload that looks the store up by kiosk id.
        /// </summary>
        Store GetStore(long kioskId);

        long GetProductGroupId(IKioskProduct kioskProduct);

        List<RemovedQueueItem> GetRemovedQueueItems();

        /// <summary>
        /// Deletes a single item from the list that GetRemovedQueueItems returns.
        /// </summary>
        void DeleteRemovedQueueItem(RemovedQueueItem item);
    }
}
