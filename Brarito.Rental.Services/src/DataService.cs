/*
 * Loads the kiosk's profile, cache, local and reservation data in the background and answers
 * product, store, image and reservation queries from it, mostly through a KioskProductView built
 * over the active profile and cache. Initialize queues a first Refresh on the thread pool and
 * creates an idle timer; Start then makes the timer call Refresh at once and every 120 seconds,
 * and Stop pauses it. The first refresh loads all data sets and builds the view; later refreshes
 * only stage a newly loaded profile, which RefreshIfNeeded swaps in before rebuilding the view.
 * Most query methods block in WaitForFirstLoad until the first refresh ends, then read the view
 * under _lock, which also guards staging and cache-table edits.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Local;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.Reservation.DataFile;
using Brarito.Rental.Services.KioskProduct;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Error = Brarito.KioskEngine.ComponentModel.Error;

namespace Brarito.Rental.Services
{
    /// <summary>
    /// Holds the active data in _dataServiceInstance and a product view derived from it; the view
    /// is replaced as a whole whenever a staged profile is promoted, so readers under _lock see
    /// either the old view or the new one, never a half-built one.
    /// </summary>
    public class DataService : IDataService
    {
        private IKernelService _kernelService;

        private IProfileData _profileData;

        private ICacheData _cacheData;

        private ILocalData _localData;

        private IReservationData _reservationData;

        private IEngineApplication _engine;

        private string _runningPath;

        private string _dataPath;

        /// <summary>
        /// Gate for the first load: created unsignaled in Initialize, set when the first Refresh
        /// finishes, then closed and cleared by the first WaitForFirstLoad caller. While it is
        /// null, WaitForFirstLoad does not block.
        /// </summary>
        private ManualResetEvent _manualResetEvent;

        /// <summary>
        /// Profile instance that has been loaded but not yet made active; non-null means
        /// RefreshIfNeeded or UpdateAndRefreshView still has to promote it.
        /// </summary>
        private IProfileDataInstance _profileStagedInstance;

        private IDataServiceInstance _dataServiceInstance;

        /// <summary>
        /// Null until the first profile is promoted; the methods that skip WaitForFirstLoad test it
        /// for null and return a default instead.
        /// </summary>
        private KioskProductView _kioskProductView;

        /// <summary>
        /// Re-entry flag for Refresh: 0 when idle, 1 while a refresh runs; it is switched with
        /// Interlocked so that overlapping timer ticks and the initial queued refresh never run
        /// RefreshData at the same time.
        /// </summary>
        private int _inRefresh;

        private Timer _changeTimer;

        /// <summary>
        /// True until the first Refresh completes; RefreshData uses it to load the cache, local and
        /// reservation data once and to promote the first profile immediately instead of only
        /// staging it.
        /// </summary>
        private bool IsFirstTime = true;

        /// <summary>
        /// Guards _kioskProductView, _profileStagedInstance and edits to the cache data; every view
        /// read or rebuild that goes through this class takes it.
        /// </summary>
        private readonly object _lock = new object();

        public string DataPath
        {
            get
            {
                return _dataPath;
            }
        }

        public string RunningPath
        {
            get
            {
                return _runningPath;
            }
        }

        /// <summary>
        /// Only stores dependencies and copies the engine's running and data paths; no data is
        /// loaded until Initialize queues the first refresh.
        /// </summary>
        public DataService(IKernelService kernelService, IDataServiceInstance dataServiceInstance, IProfileData profileData, ICacheData cacheData, ILocalData localData, IReservationData reservationData, IEngineApplication engine)
        {
            _kernelService = kernelService;
            _dataServiceInstance = dataServiceInstance;
            _profileData = profileData;
            _cacheData = cacheData;
            _localData = localData;
            _reservationData = reservationData;
            _engine = engine;
            _runningPath = engine.RunningPath;
            _dataPath = engine.DataPath;
        }


        /// <summary>
        /// Must run before Start and before any call that waits for the first load, because it
        /// creates both the gate event and the timer.
        /// </summary>
        public ErrorList Initialize()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("DataService initialization");
                // Created before the work item is queued, so a caller that reaches
                // WaitForFirstLoad right after Initialize already finds the gate and blocks on it.
                _manualResetEvent = new ManualResetEvent(false);
                // The first refresh runs on a pool thread so Initialize returns at once; callers
                // of the query methods wait for it through _manualResetEvent.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    Refresh();
                });
                // A Timer built with only a callback has no due time or period, so it stays idle
                // until Start calls Change. The null check keeps a second Initialize from creating
                // a second timer.
                if (_changeTimer == null)
                {
                    _changeTimer = new Timer(delegate
                    {
                        Refresh();
                    });
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.Initialize", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Depends on Initialize having created _changeTimer; if it has not, the null access is
        /// caught and returned as an error.
        /// </summary>
        public ErrorList Start()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("DataService start");
                // Due time zero fires Refresh immediately, then every 120 seconds. If that first
                // tick overlaps the refresh queued by Initialize, the _inRefresh guard makes it
                // return without work.
                _changeTimer.Change(new TimeSpan(0L), new TimeSpan(0, 0, 120));
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.Start", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        public ErrorList Stop()
        {
            ErrorList errors = new ErrorList();
            try
            {
                LogHelper.Instance.Log("Profile service stop");
                // Both values -1 disable the timer without disposing it, so Start can resume it
                // later.
                _changeTimer.Change(-1, -1);
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("ProfileService.Stop", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Promotes a staged profile, if there is one, and rebuilds the view; returns true only in
        /// that case. Refreshes after the first only stage profiles, so the new data stays inactive
        /// until this method is called. An exception during the swap is logged and false is
        /// returned.
        /// </summary>
        public bool RefreshIfNeeded()
        {
            WaitForFirstLoad();
            bool result = false;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    if (HasProfileStagedInstance)
                    {
                        UpdateAndRefreshView();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("ProfileService.RefreshIfNeeded", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return result;
        }

        /// <summary>
        /// Reads an image file by name from the active profile's images folder and returns its
        /// bytes, or null when the file does not exist or any exception occurs (including a profile
        /// not yet loaded).
        /// </summary>
        public byte[] GetImage(string name)
        {
            try
            {
                lock (_lock)
                {
                    // The name is joined to the folder unchanged; Path.Combine returns the name
                    // itself if it is a rooted path.
                    string text = Path.Combine(_dataServiceInstance.ProfileDataInstance.ImagesPath, name);
                    if (File.Exists(text))
                    {
                        return File.ReadAllBytes(text);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("DataService.GetImage - Unhandled exception occured", ex);
            }
            return null;
        }

        /// <summary>
        /// These three calls go straight to the local data instance without waiting for the first
        /// load or taking _lock; LocalDataInstance is only assigned during the first RefreshData.
        /// </summary>
        public bool IsAccountOnOfflineBadCardList(string hashId)
        {
            return _dataServiceInstance.LocalDataInstance.IsAccountOnOfflineBadCardList(hashId);
        }

        public void UpdateAccountOnOfflineBadCardList(string hashId)
        {
            _dataServiceInstance.LocalDataInstance.UpdateAccountOnOfflineBadCardList(hashId);
        }

        public void RemoveAccountFromOfflineBadCardList(string hashId)
        {
            _dataServiceInstance.LocalDataInstance.RemoveAccountFromOfflineBadCardList(hashId);
        }

        /// <summary>
        /// Applies one changed row to one of four cache tables chosen by a case-insensitive table
        /// name; an unknown name changes nothing and returns an empty error list. When a title
        /// table gains a new entry, that title is loaded into the current view so it shows without
        /// a full rebuild.
        /// </summary>
        public ErrorList CacheTablesUpdate(string tableName, string key, object data)
        {
            WaitForFirstLoad();
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    // Set by each cache update through its out parameter; it stays false for an
                    // existing row, so updates to known rows change only the cache and leave the
                    // view as it is.
                    bool isNew = false;
                    if (tableName.Equals("barcodeposition", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Barcode positions only log on a new entry; unlike the three title tables
                        // below, they do not reload anything into the view.
                        BarcodeProduct barcodeProduct = _cacheData.UpdateBarcodePosition(_dataServiceInstance.CacheDataInstance, key, data, out isNew);
                        if (isNew)
                        {
                            LogHelper.Instance.Log($"A new barcode position was added for barcode {barcodeProduct.Barcode} position {barcodeProduct.Position}");
                        }
                    }
                    else if (tableName.Equals("producthistory", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TitleCache titleCache = _cacheData.UpdateProductHistory(_dataServiceInstance.CacheDataInstance, key, data, out isNew);
                        if (isNew)
                        {
                            LogHelper.Instance.Log($"A new product history was added for title {titleCache.ProductId} ");
                            // LoadView works on the view that exists now; a later rebuild in
                            // RefreshView builds from the cache instance again, which already
                            // holds this change.
                            _kioskProductView.LoadView(titleCache);
                        }
                    }
                    else if (tableName.Equals("productcatalog", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TitleCache titleCache2 = _cacheData.UpdateProductCatalog(_dataServiceInstance.CacheDataInstance, key, data, out isNew);
                        if (isNew)
                        {
                            LogHelper.Instance.Log($"A new product catalog was added for title {titleCache2.ProductId} ");
                            _kioskProductView.LoadView(titleCache2);
                        }
                    }
                    else if (tableName.Equals("producttobarcode", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TitleCache titleCache3 = _cacheData.UpdateProductToBarcode(_dataServiceInstance.CacheDataInstance, key, data, out isNew);
                        if (isNew)
                        {
                            LogHelper.Instance.Log($"A new product to barcode was added for title {titleCache3.ProductId} ");
                            _kioskProductView.LoadView(titleCache3);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.CacheTablesUpdate", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Same table dispatch as CacheTablesUpdate, but only the cache is changed; the current
        /// view is not told about the removal and reflects it only after the next rebuild.
        /// </summary>
        public ErrorList CacheTablesRemove(string tableName, string key)
        {
            WaitForFirstLoad();
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    if (tableName.Equals("barcodeposition", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _cacheData.RemoveBarcodePosition(_dataServiceInstance.CacheDataInstance, key);
                    }
                    else if (tableName.Equals("producthistory", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _cacheData.RemoveProductHistory(_dataServiceInstance.CacheDataInstance, key);
                    }
                    else if (tableName.Equals("productcatalog", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _cacheData.RemoveProductCatalog(_dataServiceInstance.CacheDataInstance, key);
                    }
                    else if (tableName.Equals("producttobarcode", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _cacheData.RemoveProductToBarcode(_dataServiceInstance.CacheDataInstance, key);
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.CacheTablesRemove", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Like most readers below: wait for the first load, query the view under _lock, and on an
        /// exception leave the out value null and return the logged error.
        /// </summary>
        public ErrorList GetTitleRollupProduct(long productGroupId, out IKioskProduct kioskProduct)
        {
            WaitForFirstLoad();
            kioskProduct = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    kioskProduct = _kioskProductView.GetTitleRollupProduct(productGroupId);
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetTitleRollupForProduct", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Has no try/catch, so an exception from the view, including a null view after a timed-out
        /// first load, reaches the caller.
        /// </summary>
        public IBraritoPlusPromoCampaign GetBraritoPlusPromoCampaign(int campaignId)
        {
            WaitForFirstLoad();
            IBraritoPlusPromoCampaign braritoPlusPromoCampaign = null;
            lock (_lock)
            {
                braritoPlusPromoCampaign = _kioskProductView.GetBraritoPlusPromoCampaign(campaignId);
            }
            return braritoPlusPromoCampaign;
        }

        public ErrorList GetSubscriptionProducts(out List<ISubscriptionProduct> subscriptionProducts)
        {
            WaitForFirstLoad();
            // Starts as an empty list so that, if the view throws, the caller gets an empty list
            // rather than null.
            subscriptionProducts = new List<ISubscriptionProduct>();
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    subscriptionProducts = _kioskProductView.GetSubscriptionProducts();
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetSubscriptionProducts", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Keeps only the subscription products that implement IBraritoPlusSubscriptionProduct; has
        /// no try/catch, so exceptions propagate.
        /// </summary>
        public List<IBraritoPlusSubscriptionProduct> GetBraritoPlusSubscriptionProducts()
        {
            WaitForFirstLoad();
            lock (_lock)
            {
                List<IBraritoPlusSubscriptionProduct> list = new List<IBraritoPlusSubscriptionProduct>();
                foreach (ISubscriptionProduct item in _kioskProductView.GetSubscriptionProducts())
                {
                    if (item is IBraritoPlusSubscriptionProduct iBraritoPlusSubscriptionProduct)
                    {
                        list.Add(iBraritoPlusSubscriptionProduct);
                    }
                }
                return list;
            }
        }

        public ErrorList GetProduct(long productId, bool excludeTitleRollup, out IKioskProduct kioskProduct)
        {
            WaitForFirstLoad();
            kioskProduct = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    kioskProduct = _kioskProductView.GetProduct(productId, excludeTitleRollup);
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetProduct", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        public ErrorList GetProductByBarcode(string barcode, out IKioskProduct kioskProduct)
        {
            WaitForFirstLoad();
            kioskProduct = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    kioskProduct = _kioskProductView.GetProductByBarcode(barcode);
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetProductByBarcode", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Does not wait for the first load or take _lock; before any view exists it returns false.
        /// </summary>
        public bool IsMultiDisc(long productId)
        {
            bool result = false;
            if (_kioskProductView != null)
            {
                return _kioskProductView?.GetMDVProductGroup(productId) != null;
            }
            return result;
        }

        /// <summary>
        /// Returns an empty list while no view exists; otherwise whatever the view returns.
        /// </summary>
        public List<string> GetAllUnmatchedMultiDiscBarcodes()
        {
            List<string> list = new List<string>();
            if (_kioskProductView != null)
            {
                list = _kioskProductView?.GetAllUnmatchedMultiDiscBarcodes();
            }
            return list;
        }

        /// <summary>
        /// Passes every filter to the view unchanged; the optional arguments keep their defaults
        /// when callers omit them.
        /// </summary>
        public ErrorList GetProducts(BrowseViewFilter browseFilter, TitleFamily titleFamily, TitleType titleType, BrowseSort browseSort, long? genreFilter, long? ratingFilter, List<long> include, List<long> exclude, bool isADAView, decimal? priceRangeLow, decimal? priceRangeHigh, out List<IKioskProduct> products, string studio = null, List<TitleType> excludeTitleTypes = null, bool excludeDiscountRestriction = false)
        {
            WaitForFirstLoad();
            products = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    products = _kioskProductView.GetProducts(browseFilter, titleFamily, titleType, browseSort, genreFilter, ratingFilter, include, exclude, isADAView, priceRangeLow, priceRangeHigh, studio, excludeTitleTypes, excludeDiscountRestriction);
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetProducts", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Every format of the family (TitleType.Cart asks the view for all formats), with no other filter.
        /// </summary>
        public ErrorList GetProducts(BrowseViewFilter filter, BrowseSort browseSort, TitleFamily titleFamily, out List<IKioskProduct> products)
        {
            return GetProducts(filter, titleFamily, TitleType.Cart, browseSort, null, null, null, null, false, null, null, out products);
        }

        /// <summary>
        /// The collections to browse; the kiosk data this service loads holds none, so the list is empty.
        /// </summary>
        public ErrorList GetCollectionProducts(out List<IKioskProduct> products)
        {
            products = new List<IKioskProduct>();
            return new ErrorList();
        }

        /// <summary>
        /// Fetches normal-filter, all-family movies in normal sort and keeps only those that are
        /// ITitleProduct. Any exception is logged and the empty list created here is returned,
        /// never an ErrorList.
        /// </summary>
        public List<ITitleProduct> GetMovieBrowseProducts()
        {
            WaitForFirstLoad();
            List<ITitleProduct> result = new List<ITitleProduct>();
            _ = new ErrorList();
            try
            {
                lock (_lock)
                {
                    result = (from x in _kioskProductView.GetProducts(BrowseViewFilter.Normal, TitleFamily.All, TitleType.Movie, BrowseSort.Normal).Where((IKioskProduct x) => x is ITitleProduct)
                              select x as ITitleProduct).ToList();
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("DataService.GetMovieBrowseProducts - Unhandled exception occurred", ex);
                return result;
            }
        }

        /// <summary>
        /// The error logged here uses the same name as GetProducts, so logs do not tell the two
        /// apart.
        /// </summary>
        public ErrorList GetProductsForCustomerOffer(TitleFamily titleFamily, List<TitleType> titleTypes, bool includeTitleTypes, List<long> include, List<long> exclude, TimeSpan? includeOlderThan, bool isAdaView, bool isPurchase, out List<ITitleProduct> products)
        {
            WaitForFirstLoad();
            products = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    products = _kioskProductView.GetProductsForCustomerOffer(titleFamily, titleTypes, includeTitleTypes, include, exclude, includeOlderThan, isAdaView, isPurchase);
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetProducts", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Neither waits for the first load nor locks; returns null while no view exists.
        /// </summary>
        public List<IBarcodeForProductResult> GetBarcodesForProducts(List<ISearchBarcodeForProduct> searchProducts, List<string> excludeBarcodesList)
        {
            return _kioskProductView?.GetBarcodesForProducts(searchProducts, excludeBarcodesList);
        }

        public ErrorList GetOutOfStockMovieProducts(out IEnumerable<ITitleProduct> products)
        {
            WaitForFirstLoad();
            products = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    products = _kioskProductView.GetOutOfStockMovies();
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetOutOfStockMovieProducts", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Copies every title product that is not a TitleRollupProduct into a new list while
        /// holding _lock; the out value is assigned only after the copy completes, so on an
        /// exception it stays null.
        /// </summary>
        public ErrorList GetUnfilteredNonTitleRollupProducts(out IEnumerable<IKioskProduct> products)
        {
            WaitForFirstLoad();
            products = null;
            List<IKioskProduct> outputList = new List<IKioskProduct>();
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    _kioskProductView.TitleProducts.ForEach(delegate (KeyValuePair<long, ITitleProduct> x)
                    {
                        if (!(x.Value is TitleRollupProduct))
                        {
                            outputList.Add(x.Value);
                        }
                    });
                }
                products = outputList;
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetProducts", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        public ErrorList GetCarouselProducts(int maxCarouselItems, out List<IKioskProduct> products)
        {
            WaitForFirstLoad();
            products = null;
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    products = _kioskProductView.GetCarouselProducts(maxCarouselItems);
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.GetProducts", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Returns true when any barcode of the cached title has a Status equal to "Thinned"
        /// (exact, case-sensitive match); a title missing from the cache, or with no such barcode,
        /// gives false. Reads the cache under _lock but does not wait for the first load, and
        /// exceptions are only logged.
        /// </summary>
        public bool GetIsProductThinned(long productId)
        {
            bool result = false;
            PerformActionWhileLocked(delegate
            {
                if (_dataServiceInstance != null && _dataServiceInstance.CacheDataInstance != null && _dataServiceInstance.CacheDataInstance.Titles.TryGetValue(productId, out var value) && value != null)
                {
                    foreach (string key in value.BarcodeProducts.Keys)
                    {
                        if (value.BarcodeProducts[key] != null && value.BarcodeProducts[key].Status == "Thinned")
                        {
                            result = true;
                        }
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Collects each cached title's ProductId from the dictionary values under _lock; empty
        /// while the cache has not been loaded.
        /// </summary>
        public List<long> GetCachedTitleIds()
        {
            List<long> result = new List<long>();
            PerformActionWhileLocked(delegate
            {
                if (_dataServiceInstance?.CacheDataInstance?.Titles != null)
                {
                    foreach (KeyValuePair<long, TitleCache> title in _dataServiceInstance.CacheDataInstance.Titles)
                    {
                        result.Add(title.Value.ProductId);
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Gives 0 while no view exists.
        /// </summary>
        public int GetInStockGameCount()
        {
            return _kioskProductView?.GetInStockGameCount() ?? 0;
        }

        /// <summary>
        /// Reads the active profile's catalog without waiting or locking; null when the profile is
        /// not loaded or the id is not in it. The title type is derived from the catalog entry's
        /// ProductTypeId.
        /// </summary>
        public TitleType? GetProductTitleType(long productId)
        {
            TitleType? result = null;
            if (_dataServiceInstance?.ProfileDataInstance?.Titles != null && _dataServiceInstance.ProfileDataInstance.Titles.TryGetValue(productId, out var value))
            {
                result = new TitleType?(TitleProduct.GetTitleTypeFromProductTypeId(value.ProductTypeId));
            }
            return result;
        }

        public Title GetProductCatalogTitle(long productId)
        {
            Title value = null;
            // The null-conditional chain skips TryGetValue when any link is null, so value stays
            // null in that case as well as for an unknown id.
            _dataServiceInstance?.ProfileDataInstance?.Titles?.TryGetValue(productId, out value);
            return value;
        }

        /// <summary>
        /// Returns the active profile's catalog dictionary itself, or null before the first profile
        /// is active; nothing here locks around it.
        /// </summary>
        public Dictionary<long, Title> GetProductCatalogTitles()
        {
            return _dataServiceInstance?.ProfileDataInstance?.Titles;
        }

        /// <summary>
        /// Flattens the profile's sub-platform dictionary into a new list of its values; empty when
        /// the profile or the dictionary is missing. GetProductTypes below works the same way for
        /// product types.
        /// </summary>
        public List<SubPlatform> GetSubPlatforms()
        {
            List<SubPlatform> list = new List<SubPlatform>();
            if (_dataServiceInstance?.ProfileDataInstance?.SubPlatforms != null)
            {
                foreach (KeyValuePair<long, SubPlatform> subPlatform in _dataServiceInstance.ProfileDataInstance.SubPlatforms)
                {
                    list.Add(subPlatform.Value);
                }
            }
            return list;
        }

        public List<ProductType> GetProductTypes()
        {
            List<ProductType> list = new List<ProductType>();
            if (_dataServiceInstance?.ProfileDataInstance?.ProductTypes != null)
            {
                foreach (KeyValuePair<long, ProductType> productType in _dataServiceInstance.ProfileDataInstance.ProductTypes)
                {
                    list.Add(productType.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Converts each stored reservation file; files that are not ReservationDataFile_V002
        /// convert to null and are left out, so the result can be shorter than the file count.
        /// </summary>
        public List<IReservation> GetAllReservations()
        {
            List<IReservation> list = new List<IReservation>();
            if (_dataServiceInstance?.ReservationDataInstance?.DataFiles != null)
            {
                foreach (KeyValuePair<string, IReservationDataFile> dataFile in _dataServiceInstance.ReservationDataInstance.DataFiles)
                {
                    IReservation reservationFromReservationDataFile = GetReservationFromReservationDataFile(dataFile.Value);
                    if (reservationFromReservationDataFile != null)
                    {
                        list.Add(reservationFromReservationDataFile);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Each file is cast to ReservationDataFile_V002 to read HashedCardId, so every stored file
        /// must be of that type; a file of another type makes the cast throw out of this method,
        /// which has no try/catch.
        /// </summary>
        public List<IReservation> GetReservations(string hashedCardId)
        {
            return _dataServiceInstance.ReservationDataInstance.DataFiles.Values.Where((IReservationDataFile f) => ((ReservationDataFile_V002)f).HashedCardId == hashedCardId).Select(delegate (IReservationDataFile reservationDataFile)
            {
                return GetReservationFromReservationDataFile(reservationDataFile);
            })
        .ToList();
        }

        /// <summary>
        /// Reservation files are keyed by reference number; returns null when none matches or the
        /// file cannot be converted.
        /// </summary>
        public IReservation GetReservation(string referenceNumber)
        {
            IReservation result = null;
            if (_dataServiceInstance.ReservationDataInstance.DataFiles.TryGetValue(referenceNumber, out var value))
            {
                result = GetReservationFromReservationDataFile(value);
            }
            return result;
        }

        /// <summary>
        /// Only ReservationDataFile_V002 is converted; any other implementation is logged and
        /// yields null.
        /// </summary>
        private IReservation GetReservationFromReservationDataFile(IReservationDataFile reservationDataFile)
        {
            IReservation result = null;
            if (reservationDataFile is ReservationDataFile_V002 reservationDataFile_V)
            {
                result = ReservationDataInstance.Conversions.ConvertToReservation(reservationDataFile_V);
            }
            else
            {
                LogHelper.Instance.Log("Unable to convert IReservationDataFile to instance of ReservationDataFile_VXXX.");
            }
            return result;
        }

        /// <summary>
        /// A null reference number is only logged. Otherwise the entry is removed from the
        /// in-memory dictionary first and then deleted through the reservation data instance; an
        /// unknown number does nothing.
        /// </summary>
        public void DeleteReservation(string referenceNumber)
        {
            if (referenceNumber != null)
            {
                GetReservation(referenceNumber);
                if (_dataServiceInstance.ReservationDataInstance.DataFiles.TryGetValue(referenceNumber, out var value) && value != null)
                {
                    LogHelper.Instance.Log("Deleting Reservation data file " + value.FileName);
                    _dataServiceInstance.ReservationDataInstance.DataFiles.Remove(referenceNumber);
                    _dataServiceInstance.ReservationDataInstance.Delete(value);
                }
            }
            else
            {
                LogHelper.Instance.Log("DeleteReservation - reference number must not be null.");
            }
        }

        /// <summary>
        /// Requires a reservation with both HashedCardId and ReferenceNumber; otherwise returns
        /// false without saving. The converted file replaces any entry with the same reference
        /// number in memory before Save runs, so the in-memory entry stays even when Save returns
        /// false.
        /// </summary>
        public bool SaveReservation(IReservation reservation)
        {
            if (reservation != null && reservation.HashedCardId != null && reservation.ReferenceNumber != null)
            {
                IReservationDataFile reservationDataFile = ReservationDataInstance.Conversions.ConvertToReservationDataFile(reservation);
                _dataServiceInstance.ReservationDataInstance.DataFiles[reservation.ReferenceNumber] = reservationDataFile;
                return _dataServiceInstance.ReservationDataInstance.Save(reservationDataFile);
            }
            return false;
        }

        public ProfileDataVersion ProfileDataVersion
        {
            get
            {
                // Null until the first profile instance has been promoted.
                return _dataServiceInstance?.ProfileDataInstance?.ProfileDataVersion;
            }
        }

        public Store GetStore()
        {
            // The current kiosk id comes from the store manager found through the service locator.
            long kioskId = ServiceLocator.Instance.GetService<IStoreManager>().KioskId;
            return GetStore(kioskId);
        }

        /// <summary>
        /// Returns the store record for the kiosk from the active profile, with its Market attached
        /// when MarketId is above zero. If the kiosk id is not in the profile, a new store with
        /// fixed values is built on every call and an error is logged.
        /// </summary>
        public Store GetStore(long kioskId)
        {
            Store store;
            if (_dataServiceInstance.ProfileDataInstance.Stores.ContainsKey(kioskId))
            {
                store = _dataServiceInstance.ProfileDataInstance.Stores[kioskId];
                // The lifted comparison is false when store is null, so a null entry is returned
                // as is. The market is written onto the profile's own Store object, and becomes
                // null when its MarketId has no entry in Markets.
                if (store?.MarketId > 0)
                {
                    store.Market = (_dataServiceInstance.ProfileDataInstance.Markets.ContainsKey(store.MarketId) ? _dataServiceInstance.ProfileDataInstance.Markets[store.MarketId] : null);
                }
            }
            else
            {
                store = new Store
                {
                    StoreId = 1L,
                    Sellthru = true,
                    PurchasePrice = 5m,
                    State = "IL",
                    PurchaseTaxRate = 8m,
                    RentalTaxRate = 8m,
                    ServiceFee = 0.1m,
                    ServiceFeeTaxRate = 8m,
                    Zip = "60181"
                };
                LogHelper.Instance.LogError("DataService.RefreshView", "Store is not set in the registry.");
            }
            return store;
        }

        /// <summary>
        /// Picks the group id used for a product: a rollup gives its ProductGroupId when above zero
        /// and its TitleRollupProductGroupId otherwise, a plain title gives its
        /// TitleRollupProductGroupId, and anything else gives 0. For example, a rollup with
        /// ProductGroupId 0 and TitleRollupProductGroupId 42 returns 42.
        /// </summary>
        public long GetProductGroupId(IKioskProduct kioskProduct)
        {
            long result = 0L;
            // The rollup check comes first, so an object implementing both interfaces takes the
            // rollup rule.
            if (kioskProduct is ITitleRollupProduct titleRollupProduct)
            {
                result = ((titleRollupProduct.ProductGroupId > 0) ? titleRollupProduct.ProductGroupId : titleRollupProduct.TitleRollupProductGroupId);
            }
            else if (kioskProduct is ITitleProduct titleProduct)
            {
                result = titleProduct.TitleRollupProductGroupId;
            }
            return result;
        }

        /// <summary>
        /// The removed-queue calls go to the local data loader rather than the loaded local
        /// instance, after waiting for the first load but without _lock.
        /// </summary>
        public void AddRemovedQueueItem(RemovedQueueItem item)
        {
            WaitForFirstLoad();
            _localData.AddRemovedQueueItem(item);
        }

        public List<RemovedQueueItem> GetRemovedQueueItems()
        {
            WaitForFirstLoad();
            return _localData.GetRemovedQueueItems();
        }

        public void DeleteRemovedQueueItem(RemovedQueueItem item)
        {
            WaitForFirstLoad();
            _localData.DeleteRemovedQueueItem(item);
        }

        /// <summary>
        /// Runs the action inside _lock and turns an exception into a logged error; the callers in
        /// this class ignore the returned list and use values set by the action.
        /// </summary>
        private ErrorList PerformActionWhileLocked(Action action)
        {
            ErrorList errors = new ErrorList();
            try
            {
                lock (_lock)
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                errors.Add(Error.NewError("DataService.PerformActionWhileLocked", "Unhandled exception occurred", ex));
            }
            errors.ToLogHelper();
            return errors;
        }

        /// <summary>
        /// Blocks for up to 15 minutes on the first-load gate, then closes and drops it so later
        /// calls return at once. If the wait times out, callers carry on without data and may find
        /// the view still null.
        /// </summary>
        private void WaitForFirstLoad()
        {
            if (_manualResetEvent != null)
            {
                try
                {
                    LogHelper.Instance.Log("DataService wait for initial data refresh");
                    _manualResetEvent.WaitOne(new TimeSpan(0, 15, 0));
                    _manualResetEvent.Close();
                    _manualResetEvent = null;
                    LogHelper.Instance.Log("DataService finished waiting for initial data refresh");
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("DataService.WaitForFirstLoad", "Unhandled exception occurred", ex);
                }
                finally
                {
                    // Clearing again in finally keeps a failed wait or close from leaving a gate
                    // that later callers would block on.
                    _manualResetEvent = null;
                }
            }
        }

        /// <summary>
        /// Entry point for both the initial work item and the timer. CompareExchange swaps
        /// _inRefresh from 0 to 1; if it was already 1, another refresh is running and this call
        /// returns at once.
        /// </summary>
        private void Refresh()
        {
            if (Interlocked.CompareExchange(ref _inRefresh, 1, 0) == 1)
            {
                LogHelper.Instance.Log("DataService Refresh - exiting already in refresh");
                return;
            }
            try
            {
                RefreshData();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("DataService.Refresh", "Unhandled exception occurred", ex);
            }
            finally
            {
                // The finally block runs even when RefreshData throws, so the re-entry flag is
                // cleared and waiters on the gate are released either way. IsFirstTime turns false
                // after the first attempt, so a failed first load is not retried as a first load.
                _inRefresh = 0;
                if (_manualResetEvent != null)
                {
                    _manualResetEvent.Set();
                }
                if (IsFirstTime)
                {
                    IsFirstTime = false;
                }
            }
        }

        /// <summary>
        /// On the first run it loads the cache, local and reservation data, then loads the profile;
        /// later runs reload the profile only when one is staged. A freshly loaded profile is
        /// stored as staged, and only on the first run is it promoted at once so the view exists
        /// before waiters are released.
        /// </summary>
        private void RefreshData()
        {
            if (IsFirstTime)
            {
                _dataServiceInstance.CacheDataInstance = _cacheData.LoadData();
                _dataServiceInstance.LocalDataInstance = _localData.LoadData();
                _dataServiceInstance.ReservationDataInstance = _reservationData.LoadData();
            }
            IProfileDataInstance profileDataInstance = null;
            if (_profileData.HasStaged() || IsFirstTime)
            {
                // Activate runs before LoadDataInstance, so the staged profile files are moved
                // into place before the instance is read from them.
                _profileData.Activate();
                profileDataInstance = _profileData.LoadDataInstance();
            }
            if (profileDataInstance != null)
            {
                LogHelper.Instance.Log("DataService RefreshData");
                try
                {
                    lock (_lock)
                    {
                        if (profileDataInstance != null)
                        {
                            // Replaces any earlier staged profile that was never promoted, so only
                            // the newest loaded profile waits for RefreshIfNeeded.
                            _profileStagedInstance = profileDataInstance;
                        }
                        if (IsFirstTime)
                        {
                            LogHelper.Instance.Log("DataService first time refresh if needed");
                            UpdateAndRefreshView();
                        }
                    }
                    LogHelper.Instance.Log("DataService RefreshData complete");
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("DataService.RefreshData", "Unhandled exception occurred", ex);
                }
            }
        }

        /// <summary>
        /// Moves the staged profile into the active instance, clears the staged slot and rebuilds
        /// the view; does nothing when nothing is staged. Callers in this class hold _lock around
        /// it.
        /// </summary>
        private void UpdateAndRefreshView()
        {
            if (HasProfileStagedInstance)
            {
                LogHelper.Instance.Log("DataService.UpdateAndRefreshView - Has profile staged instance, updating.");
                _dataServiceInstance.ProfileDataInstance = _profileStagedInstance;
                _profileStagedInstance = null;
                RefreshView();
            }
        }

        /// <summary>
        /// Builds a completely new view from the current store, active profile and cache, after
        /// pushing the store's sell-through flag and purchase price into the store manager.
        /// Anything loaded into the previous view through CacheTablesUpdate is rebuilt from the
        /// cache here.
        /// </summary>
        private void RefreshView()
        {
            Store store = GetStore();
            IStoreManager service = ServiceLocator.Instance.GetService<IStoreManager>();
            service.SellThru = store.Sellthru;
            service.PurchasePrice = store.PurchasePrice;
            _kioskProductView = new KioskProductView(store, _dataServiceInstance.ProfileDataInstance, _dataServiceInstance.CacheDataInstance, service);
        }

        /// <summary>
        /// True while a loaded profile is waiting to be promoted.
        /// </summary>
        private bool HasProfileStagedInstance
        {
            get
            {
                return _profileStagedInstance != null;
            }
        }
    }
}
