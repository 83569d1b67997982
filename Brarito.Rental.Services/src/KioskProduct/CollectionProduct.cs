/*
 * Builds a displayable product group from a collection record by turning its title ids into kiosk
 * products when it is constructed. Each title is replaced by the first title-rollup product that
 * contains it, or else the first MDV product that contains it, or else kept as the title itself.
 * Group products are added only once. The collection's id is recorded on each added product's
 * shared Collections list. Display rules then filter this list on every call: CanShow checks
 * validity, date window and stock, AvailableKioskProducts filters and orders by availability, and
 * the in-cart methods apply further cart filters on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model.KioskData;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Occasions;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Services.KioskProduct
{
    public class CollectionProduct : KioskProduct, ICollectionProduct
    {
        /// <summary>
        /// Filled once by LoadKioskProducts; it can mix title, rollup and MDV products, and it
        /// stays empty when no title id resolves.
        /// </summary>
        protected List<IKioskProduct> _kioskProducts = new List<IKioskProduct>();
        /// <summary>
        /// These lookups are shared with the caller; LoadKioskProducts reads them and mutates the
        /// Collections lists of the product objects they hold.
        /// </summary>
        private Dictionary<long, ITitleProduct> _allTitleProducts;
        private Dictionary<long, MDVProduct> _allMDVProducts;
        private Dictionary<long, TitleRollupProduct> _allTitleRollupProducts;
        private IProfileDataInstance _profile;

        /// <summary>
        /// The source record; most read-only properties below just forward its values.
        /// </summary>
        private Collection _collection { get; set; }


        public CollectionProduct(Collection collection,
                Dictionary<long, ITitleProduct> titleProducts,
                Dictionary<long, MDVProduct> mdvProducts,
                Dictionary<long, TitleRollupProduct> titleRollupProducts, 
                IProfileDataInstance profile,
                Store store) : base(store)

        {
            KioskProductType = KioskProductType.Collection;
            _collection = collection;
            _allTitleProducts = titleProducts;
            _allMDVProducts = mdvProducts;
            _allTitleRollupProducts = titleRollupProducts;
            _profile = profile;

            // Must run last, since it reads the collection and the three lookups assigned just
            // above.
            LoadKioskProducts();
        }

        public List<IKioskProduct> KioskProducts
        {
            get { return _kioskProducts; }
        }

        /// <summary>
        /// Walks the collection's title ids in order; each return inside the lambda only moves on
        /// to the next id.
        /// </summary>
        private void LoadKioskProducts()
        {
            _collection.Titles.ForEach(id =>
            {
                if (_allTitleProducts.ContainsKey(id))
                {
                    ITitleProduct title = _allTitleProducts[id];

                    // Rollups are checked before MDV products, so a title in both ends up inside
                    // its rollup; each check is a linear scan over the whole dictionary.
                    var titleRollupProduct = _allTitleRollupProducts.Where(item => item.Value.KioskProducts.Contains(title)).Select(item => item.Value).FirstOrDefault();

                    if (titleRollupProduct != null)
                    {
                        // Make sure another product group hasn't already added this title
                        // This can happen if a product is a part of multiple product groups
                        if (_kioskProducts.Contains(titleRollupProduct))
                        {
                            // Returning before the Collections update means the collection id is
                            // recorded once per group product, not once per title. For example,
                            // titles 5 and 7 both in rollup R yield one entry for R and one id
                            // added to it.
                            return;
                        }

                        // This changes the shared rollup object, so every other collection built
                        // from the same lookup sees the added id.
                        titleRollupProduct.Collections.Add(_collection.Id);

                        _kioskProducts.Add(titleRollupProduct);
                        return;

                    }

                    // Reached only when no rollup holds the title; the same add-once rule follows.
                    var mdvProduct = _allMDVProducts.Where(item => item.Value.TitleProducts.Contains(title)).Select(item => item.Value).FirstOrDefault();

                    if (mdvProduct != null)
                    {
                        // Make sure another product group hasn't already added this title
                        // This can happen if a product is a part of multiple product groups
                        if (_kioskProducts.Contains(mdvProduct))
                        {
                            return;
                        }

                        mdvProduct.Collections.Add(_collection.Id);

                        _kioskProducts.Add(mdvProduct);
                        return;
                    }

                    // A title that belongs to no group is listed by itself and tagged with this
                    // collection's id.
                    title.Collections.Add(_collection.Id);
                    _kioskProducts.Add(title);
                }
                else
                {
                    // Unknown ids are logged and skipped instead of failing the whole collection.
                    LogHelper.Instance.Log("CollectionProduct.LoadKioskProducts - ProductGroupId {0} has a product id {1} that does not exist.", _collection.Id, id);
                }
            });

            // Don't allow collections that don't have valid products to be loaded
            if (_kioskProducts.Count() == 0)
            {
                // A collection with no resolved products is marked invalid, which makes CanShow
                // and GetInCartCanShow return false.
                IsValidProduct = false;
                return;
            }
        }

        public override string ProductName
        {
            get { return _collection.Name; }
        }

        public override string ProductDescription
        {
            get { return _collection.Name; }
        }

        public string ImageFile { get; set; }

        public long Id
        {
            get { return _collection.Id; }
        }

        public string Name
        {
            get { return _collection.Name; }
        }

        public int SortOrder
        {
            get { return _collection.SortOrder; }
        }

        public List<long> Titles
        {
            get { return _collection.Titles; }
        }

        public DateTime? EffectiveStartDate
        {
            get { return _collection.EffectiveStartDate; }
        }

        public DateTime? EffectiveEndDate
        {
            get { return _collection.EffectiveEndDate; }
        }

        public string LegalInfo
        {
            get { return _collection.LegalInfo; }
        }

        public bool IsTop20
        {
            get { return _collection.IsTop20; }
        }

        /// <summary>
        /// Checks run from cheapest to costliest: validity, then the date window against local
        /// DateTime.Now, then the filtered product list and its stock.
        /// </summary>
        public bool CanShow
        {
            get
            {
                if (!IsValidProduct)
                {
                    return false;
                }

                // If the product has set dates, make see if we are within the dates
                if (EffectiveStartDate != null && DateTime.Now < EffectiveStartDate)
                {
                    // At exactly the start moment the collection is already shown; only times
                    // strictly before it hide it.
                    return false;
                }

                if (EffectiveEndDate != null && DateTime.Now > EffectiveEndDate)
                {
                    // Likewise the end moment itself still counts as inside the window.
                    return false;
                }

                // Read once into a local because each access to AvailableKioskProducts rebuilds
                // the filtered list.
                var kioskProducts = AvailableKioskProducts;

                // If it doesn't have any titles this is just a category
                if (kioskProducts.Count == 0)
                {
                    return false;
                }

                // Do we have any of this product in stock?
                if (kioskProducts.ToTitleProducts().Where(p => p.InStock == true).Count() == 0)
                {
                    return false;
                }

                return true;
            }
        }

        public List<IKioskProduct> AvailableKioskProducts
        {
            get
            {
                // Keeps products that can be rented or sold and are either in stock or allowed to
                // show while out of stock.
                List<ITitleProduct> listAvailable = _kioskProducts.ToTitleProducts().Where(p => (p.IsRentable == true || p.IsSellable == true) && (p.InStock == true || p.ShowOutOfStock == true)).ToList();
                List<ITitleProduct> listInStock = listAvailable.Where(p => p.InStock == true).ToList();
                List<ITitleProduct> listOutOfStock = listAvailable.Where(p => p.InStock == false).ToList();

                // Put out of stock products at the bottom of the list
                listInStock.AddRange(listOutOfStock);

                // In-stock items come first and out-of-stock items after, each group in its
                // original order; for [A out, B in, C in] the result is [B, C, A].
                return listInStock.ToKioskProducts();
            }
        }

        /// <summary>
        /// Shows the collection in the cart context only if it passes CanShow and its cart-filtered
        /// list is non-empty with at least one item in stock.
        /// </summary>
        public bool GetInCartCanShow(TitleFamily titleFamily, TitleType titleType, List<long> include, List<long> exclude)
        {
            if (!CanShow)
            {
                return false;
            }

            List<IKioskProduct> kioskProducts = GetInCartAvailableKioskProducts(titleFamily, titleType, include, exclude);

            // If it doesn't have any titles this is just a category
            if (kioskProducts.Count == 0)
            {
                return false;
            }

            // Do we have any of this product in stock?
            if (kioskProducts.ToTitleProducts().Where(p => p.InStock == true).Count() == 0)
            {
                return false;
            }

            return true;
        }

        public List<IKioskProduct> GetInCartAvailableKioskProducts(TitleFamily titleFamily, TitleType titleType, List<long> include, List<long> exclude)
        {
            // Builds on the availability filter and ordering, then applies the cart filters for
            // the given family, type and include and exclude ids.
            return AvailableKioskProducts.
                            ToTitleProducts().
                            InCartTitleProductFilters(titleFamily, titleType, include, exclude).
                            ToKioskProducts();
        }
    }
}
