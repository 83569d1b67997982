/*
 * Builds an in-memory cache of barcode positions and product titles from four tables of the
 * "cache" data store, then keeps it current through per-table Update and Remove calls. LoadData
 * fills a fresh CacheDataInstance in a fixed order: barcode positions first, then catalog and
 * history rows merged onto one TitleCache per product id, and last the product-to-barcode links,
 * which can only attach barcodes already loaded. Every stored value is a string parsed with
 * ParseLuaValue, and each entry runs inside TryCatchData, so a malformed entry is logged and
 * skipped instead of aborting the load. Update methods return the affected object and report
 * through isNew whether it was created rather than found.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;

namespace Brarito.Rental.Data
{
    public class CacheData : ICacheData
    {
        /// <summary>
        /// The load order matters: LoadProductToBarcode looks barcodes up in BarcodeProducts, so
        /// loading it before LoadBarcodePosition would log every barcode as missing and link none.
        /// </summary>
        public ICacheDataInstance LoadData()
        {
            var instance = new CacheDataInstance();

            LoadBarcodePosition(instance);
            LoadProductCatalog(instance);
            LoadProductHistory(instance);
            LoadProductToBarcode(instance);

            return instance;
        }

        #region Barcode Position

        private void LoadBarcodePosition(ICacheDataInstance instance)
        {
            GetAll("BarcodePosition").ForEach((item) =>
            {
                TryCatchData("CacheData.LoadBarcodePosition", item, () =>
                {
                    // BarcodeProducts is keyed by the barcode read from the value, not by the
                    // position key, so two positions holding the same barcode collapse into one
                    // entry.
                    var barcode = GetBarcodePosition(instance, item, out _);
                    instance.BarcodeProducts[barcode.Barcode] = barcode;
                });
            });
        }

        /// <summary>
        /// If parsing throws, the exception is logged and swallowed, so the caller gets null with
        /// isNew false; callers must check for null.
        /// </summary>
        public BarcodeProduct UpdateBarcodePosition(ICacheDataInstance instance, string key, object data, out bool isNew)
        {
            var isNewHolder = false;
            BarcodeProduct barcode = null;
            var pair = new KeyValuePair<string, string>(key, Convert.ToString(data));
            // The lambda cannot assign an out parameter directly, hence the isNewHolder local
            // copied into isNew afterwards.
            TryCatchData("CacheData.UpdateBarcodePosition", pair, () =>
            {
                barcode = GetBarcodePosition(instance, pair, out isNewHolder);
                instance.BarcodeProducts[barcode.Barcode] = barcode;
            });
            isNew = isNewHolder;
            return barcode;
        }

        public void RemoveBarcodePosition(ICacheDataInstance instance, string key)
        {
        }

        /// <summary>
        /// Deck and Slot come from a position key of the form "deck@slot": "3@12" gives Deck 3 and
        /// Slot 12. They are set only when the barcode is not yet cached; an existing product keeps
        /// its old Position, Deck and Slot and only gets its Barcode and Status refreshed. A key
        /// without '@' or with non-numeric parts throws, and the caller's TryCatchData skips the
        /// entry.
        /// </summary>
        private BarcodeProduct GetBarcodePosition(ICacheDataInstance instance, KeyValuePair<string, string> pair, out bool isNew)
        {
            isNew = false;

            var data = pair.Value.ParseLuaValue();

            var barcode = DataExtensions.ToString(data, "barcode");
            if (!instance.BarcodeProducts.TryGetValue(barcode, out var product))
            {
                isNew = true;
                var positionArray = pair.Key.Split('@');

                product = new BarcodeProduct
                {
                    Position = pair.Key,
                    Deck = Convert.ToInt32(positionArray[0]),
                    Slot = Convert.ToInt32(positionArray[1])
                };
            }

            product.Barcode = barcode;
            product.Status = DataExtensions.ToString(data, "status");

            return product;
        }

        #endregion

        #region ProductCatalog

        private void LoadProductCatalog(ICacheDataInstance instance)
        {
            GetAll("ProductCatalog").ForEach((item) =>
            {
                TryCatchData("CacheData.LoadProductCatalog", item, () =>
                {
                    var title = GetProductCatalog(instance, item, out _);
                    instance.Titles[title.ProductId] = title;
                });
            });
        }

        public TitleCache UpdateProductCatalog(ICacheDataInstance instance, string key, object data, out bool isNew)
        {
            var isNewHolder = false;
            TitleCache title = null;
            var pair = new KeyValuePair<string, string>(key, Convert.ToString(data));
            TryCatchData("CacheData.UpdateProductCatalog", pair, () =>
            {
                title = GetProductCatalog(instance, pair, out isNewHolder);
                instance.Titles[title.ProductId] = title;
            });

            isNew = isNewHolder;
            return title;
        }

        public void RemoveProductCatalog(ICacheDataInstance instance, string key)
        {
            var pair = new KeyValuePair<string, string>(key, string.Empty);
            TryCatchData("CacheData.RemoveProductCatalog", pair, () =>
            {
                // Removing the title drops all of its state, including history fields and barcode
                // links, not just the catalog fields.
                instance.Titles.Remove(Convert.ToInt64(key));
            });
        }

        /// <summary>
        /// Finds or creates the TitleCache for the numeric key but does not insert a new one; the
        /// caller stores it. Only the catalog fields are overwritten, so history fields already on
        /// an existing title survive.
        /// </summary>
        private TitleCache GetProductCatalog(ICacheDataInstance instance, KeyValuePair<string, string> pair, out bool isNew)
        {
            isNew = false;
            var data = pair.Value.ParseLuaValue();
            if (!instance.Titles.TryGetValue(Convert.ToInt64(pair.Key), out var titleCache))
            {
                isNew = true;
                titleCache = new TitleCache
                {
                    ProductId = Convert.ToInt64(pair.Key)
                };
            }
            titleCache.IsComingSoon = DataExtensions.ToBoolean(data, "is_coming_soon");
            titleCache.IsAvailable = DataExtensions.ToBoolean(data, "is_available");
            titleCache.ProductFamilyName = DataExtensions.ToString(data, "product_family_name");
            titleCache.InStock = DataExtensions.ToBoolean(data, "in_stock");
            titleCache.ProductTypeName = DataExtensions.ToString(data, "product_type_name");

            return titleCache;
        }

        #endregion

        #region ProductHistory

        /// <summary>
        /// Get-or-create that, unlike GetProductCatalog and GetProductHistory, inserts the new
        /// title into instance.Titles immediately.
        /// </summary>
        private TitleCache AddTitleCache(ICacheDataInstance instance, long productId)
        {
            if (!instance.Titles.TryGetValue(Convert.ToInt64(productId), out var titleCache))
            {
                titleCache = new TitleCache
                {
                    ProductId = Convert.ToInt64(productId)
                };
                instance.Titles[titleCache.ProductId] = titleCache;
            }
            return titleCache;
        }

        private void LoadProductHistory(ICacheDataInstance instance)
        {
            GetAll("ProductHistory").ForEach((item) =>
            {
                TryCatchData("CacheData.LoadProductHistory", item, () =>
                {
                    var title = GetProductHistory(instance, item, out _);
                    instance.Titles[title.ProductId] = title;
                });
            });
        }

        public TitleCache UpdateProductHistory(ICacheDataInstance instance, string key, object data, out bool isNew)
        {
            var isNewHolder = false;
            TitleCache title = null;
            var pair = new KeyValuePair<string, string>(key, Convert.ToString(data));
            TryCatchData("CacheData.UpdateProductHistory", pair, () =>
            {
                title = GetProductHistory(instance, pair, out isNewHolder);
                instance.Titles[title.ProductId] = title;
            });
            isNew = isNewHolder;
            return title;
        }

        public void RemoveProductHistory(ICacheDataInstance instance, string key)
        {
            var pair = new KeyValuePair<string, string>(key, string.Empty);
            TryCatchData("CacheData.RemoveProductHistory", pair, () =>
            {
                // This removes the whole title, so catalog fields and barcode links go with it.
                instance.Titles.Remove(Convert.ToInt64(key));
            });
        }

        /// <summary>
        /// Only history fields are overwritten, so catalog fields on an existing title are kept.
        /// LastMaxOfr is given 1 as its default, CreatedDate and LastMaxOfrDate are given the
        /// current local time, and LastDateOutOfStock and SoldOut are given null.
        /// </summary>
        private TitleCache GetProductHistory(ICacheDataInstance instance, KeyValuePair<string, string> pair, out bool isNew)
        {
            isNew = false;
            var data = pair.Value.ParseLuaValue();
            if (!instance.Titles.TryGetValue(Convert.ToInt64(pair.Key), out var titleCache))
            {
                isNew = true;
                titleCache = new TitleCache
                {
                    ProductId = Convert.ToInt64(pair.Key)
                };
            }
            titleCache.OfrCount = DataExtensions.ToInt32(data, "ofr_count");
            titleCache.LastMaxOfr = DataExtensions.ToInt32(data, "last_max_ofr", 1).Value;
            titleCache.OnHandCount = DataExtensions.ToInt32(data, "on_hand_count");
            titleCache.CreatedDate = DataExtensions.ToDateTime(data, "created_date", DateTime.Now).Value;
            titleCache.CurrentMaxOfr = DataExtensions.ToInt32(data, "current_max_ofr");
            titleCache.LastMaxOfrDate = DataExtensions.ToDateTime(data, "last_max_ofr_date", DateTime.Now).Value;
            titleCache.ThinnedOut = DataExtensions.ToBoolean(data, "thinned_out");
            titleCache.LastDateOutOfStock = DataExtensions.ToDateTime(data, "last_date_out_of_stock", null);
            titleCache.SoldOut = DataExtensions.ToDateTime(data, "sold_out", null);
            return titleCache;
        }

        #endregion

        #region ProductToBarcode

        private void LoadProductToBarcode(ICacheDataInstance instance)
        {
            GetAll("ProductToBarcode").ForEach((item) =>
            {
                TryCatchData("CacheData.LoadProductToBarcode", item, () =>
                {
                    // Calls the private KeyValuePair overload, which stores the title itself
                    // through AddTitleCache.
                    UpdateProductToBarcode(instance, item, out _);
                });
            });
        }

        public void RemoveProductToBarcode(ICacheDataInstance instance, string key)
        {
            var pair = new KeyValuePair<string, string>(key, string.Empty);
            TryCatchData("CacheData.RemoveProductToBarcode", pair, () =>
            {
                RemoveProductToBarcode(instance, pair);
            });
        }

        /// <summary>
        /// Keeps the title and clears only its barcode links; a missing title is logged as an error
        /// instead of being created.
        /// </summary>
        private void RemoveProductToBarcode(ICacheDataInstance instance, KeyValuePair<string, string> pair)
        {
            if (!instance.Titles.TryGetValue(Convert.ToInt64(pair.Key), out _))
            { 
                LogHelper.Instance.LogError("CacheData.RemoveProductToBarcode", $"TitleCache does not exist for title_id: {pair.Key}");
                return;
            }

            instance.Titles[Convert.ToInt64(pair.Key)].BarcodeProducts.Clear();

        }

        public TitleCache UpdateProductToBarcode(ICacheDataInstance instance, string key, object data, out bool isNew)
        {
            var isNewHolder = false;
            TitleCache title = null;
            var pair = new KeyValuePair<string, string>(key, Convert.ToString(data));
            TryCatchData("CacheData.UpdateProductToBarcode", pair, () =>
            {
                title = UpdateProductToBarcode(instance, pair, out isNewHolder);
            });
            isNew = isNewHolder;
            return title;
        }

        /// <summary>
        /// The parsed value is a map whose keys are barcodes, and the title's links are replaced
        /// with exactly that set. Example: links {A, B} and data {B, C} give {B, C} if C is in
        /// BarcodeProducts, or just {B} if C is unknown, since unknown barcodes are logged and
        /// skipped.
        /// </summary>
        private TitleCache UpdateProductToBarcode(ICacheDataInstance instance, KeyValuePair<string, string> pair, out bool isNew)
        {
            isNew = false;
            var valueData = pair.Value.ParseLuaValue();

            if (!instance.Titles.TryGetValue(Convert.ToInt64(pair.Key), out var titleCache))
            {
                // The new title is already inserted here, so the public overload does not store it
                // again.
                titleCache = AddTitleCache(instance, Convert.ToInt64(pair.Key));
                isNew = true;
            }

            // The current links are copied to a list first so entries can be removed without
            // modifying the dictionary while it is enumerated.
            var barcodesToRemove = new List<BarcodeProduct>();
            titleCache.BarcodeProducts.ForEach(item =>
            {
                barcodesToRemove.Add(item.Value);
            });

            barcodesToRemove.ForEach((item) =>
            {
                if (!valueData.ContainsKey(item.Barcode) && titleCache.BarcodeProducts.ContainsKey(item.Barcode))
                {
                    titleCache.BarcodeProducts.Remove(item.Barcode);
                }
            });

            valueData.ForEach((b) =>
            {
                var barcode = b.Key;
                if (!instance.BarcodeProducts.TryGetValue(barcode, out var barcodeProduct))
                {
                    LogHelper.Instance.LogError("CacheData.LoadProductToBarcode",
                        $"BarcodeProduct does not exist for barcode: {barcode}");
                    return;
                }
                titleCache.BarcodeProducts[barcode] = barcodeProduct;
            });

            return titleCache;
        }

        #endregion

        /// <summary>
        /// Isolates one entry: any exception is logged with the key and value and then swallowed.
        /// The inner try keeps a failure while logging, for example in formatting, from escaping
        /// either.
        /// </summary>
        private void TryCatchData(string name, KeyValuePair<string, string> pair, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                try
                {
                    LogHelper.Instance.Log($"{name} - Unhandled exception occurred, skipping {$"Key: {pair.Key} Value: {pair.Value}"}", ex);
                }
                catch (Exception ex2)
                {
                    LogHelper.Instance.Log($"{nameof(CacheData)}.{nameof(TryCatchData)} - An unhandled exception ocurred", ex2);
                }
            }
        }

        /// <summary>
        /// Returns an empty dictionary when the service is missing, the table returns null or the
        /// read throws, so loads just find nothing. Values that are not strings are dropped.
        /// </summary>
        private static Dictionary<string, string> GetAll(string tableName)
        {
            var dict = new Dictionary<string, string>();
            try
            {
                var data = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (data == null) return dict;

                var values = data.GetAll("cache", tableName);
                if (values == null) return dict;

                values.ForEach(item =>
                               {
                                   if (item.Value is string)
                                   {
                                       dict[item.Key] = Convert.ToString(item.Value);
                                   }
                               });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"{nameof(CacheData)}.{nameof(GetAll)}{tableName} - An unhandled exception ocurred", ex);
            }
            return dict;
        }
    }

    /// <summary>
    /// Holds the two lookups: BarcodeProducts keyed by barcode string and Titles keyed by product
    /// id, with each TitleCache holding its own barcode links.
    /// </summary>
    public class CacheDataInstance : ICacheDataInstance
    {
        public Dictionary<string, BarcodeProduct> _barcodeProducts = new Dictionary<string, BarcodeProduct>();

        public Dictionary<string, BarcodeProduct> BarcodeProducts => _barcodeProducts;

        public Dictionary<long, TitleCache> _titles = new Dictionary<long, TitleCache>();

        public Dictionary<long, TitleCache> Titles => _titles;

        /// <summary>
        /// Get-or-create that inserts into Titles, so repeated calls with one id return the same
        /// object.
        /// </summary>
        public TitleCache AddTitleCache(long productId)
        {
            if (!_titles.TryGetValue(Convert.ToInt64(productId), out var titleCache))
            {
                titleCache = new TitleCache
                {
                    ProductId = Convert.ToInt64(productId)
                };
                _titles[titleCache.ProductId] = titleCache;
            }
            return titleCache;
        }
    }
}
