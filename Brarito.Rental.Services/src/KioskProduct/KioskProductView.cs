/*
 * Builds an in-memory catalog for a kiosk store from profile titles and cached title data, and
 * answers browse, lookup, offer, carousel and barcode-reservation queries against it. LoadView
 * runs in a fixed order: title products are created first, then multi-disc (MDV) groups and title
 * rollups are built on top of them. Next come the products left outside any rollup or MDV, then
 * the movie and game lists, the ordered MovieTitles list and the more-like-this refresh. Every
 * query reads these shared lists and dictionaries, so they are only meaningful after LoadView has
 * run, and LoadView(TitleCache) adds one title to them incrementally.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.KioskProduct
{
  /// <summary>
  /// Owns every product collection built from one profile and cache pair. The collections are
  /// rebuilt in place, so callers holding the dictionaries exposed by the public properties see
  /// later reloads.
  /// </summary>
  public class KioskProductView
  {
    /// <summary>
    /// Profile titles that are rentable movies (UHD excluded), ordered newest first, each linked to
    /// its title product group. It is cleared and refilled by LoadMovieTitles and passed to
    /// OrderList as the ordering reference for browse results.
    /// </summary>
    public List<Title> MovieTitles { get; } = new List<Title>();

    private Store _store;
    private IStoreManager _storeManager;
    /// <summary>
    /// The profile and cache are assigned before LoadView because every loader reads them; the
    /// whole catalog is built synchronously inside the constructor.
    /// </summary>
    public KioskProductView(Store store, IProfileDataInstance profileDataInstance, ICacheDataInstance cacheDataInstance, IStoreManager storeManager)
    {
      _store = store;
      _storeManager = storeManager;
      ProfileDataInstance = profileDataInstance;
      CacheDataInstance = cacheDataInstance;

      LoadView();
    }

    public IProfileDataInstance ProfileDataInstance { get; set; }

    public ICacheDataInstance CacheDataInstance { get; set; }

    /// <summary>
    /// Each step reads what the previous ones built. MDV groups need _titleProducts. Rollups are
    /// built from both _titleProducts and _mdvProducts, so MDVs must come first. The no-rollup
    /// lists subtract rollup and MDV members. Movies and games are assembled from rollups plus
    /// those leftovers. LoadMoreLikeThis sends the final movie list.
    /// </summary>
    public void LoadView()
    {
      LogHelper.Instance.Log("KioskProductView.LoadView start");
      
      LoadTitleProducts();

      LoadMDVProducts();
      LoadMDVWorkaroundProducts();

      LoadTitleRollupProducts();

      LoadTitlesWithNoRollupOrMDV();
      LoadMDVTitlesWithNoRollup();
      LoadMDVWorkaroundTitlesWithNoRollup();

      LoadMovies();
      LoadGames();

      LoadMovieTitles();

      LoadMoreLikeThis();

      LogHelper.Instance.Log("KioskProductView.LoadView complete");
    }

    /// <summary>
    /// Adds a single cached title without clearing anything. A null result means the title is
    /// missing from the profile or already loaded, and then nothing is rebuilt. Otherwise its MDV
    /// group and title rollup are created if absent, and the derived lists are recomputed.
    /// MovieTitles and the more-like-this data are not refreshed here.
    /// </summary>
    public void LoadView(TitleCache titleCache)
    {
      TitleProduct titleProduct = AddTitleProduct(titleCache);

      if (titleProduct == null)
        return;

      AddMDVProduct(titleProduct);
      AddTitleRollupProduct(titleProduct);

      LoadTitlesWithNoRollupOrMDV();
      LoadMDVTitlesWithNoRollup();
      LoadMDVWorkaroundTitlesWithNoRollup();

      LoadMovies();
      LoadGames();
    }

    /// <summary>
    /// Both subscription lists are replaced wholesale by LoadSubscriptionProducts and can become
    /// null when the client service or its plans are unavailable.
    /// </summary>
    private List<ISubscriptionProduct> _subscriptionProducts = new List<ISubscriptionProduct>();
    private List<IBraritoPlusPromoCampaign> _braritoPlusPromoCampaigns = new List<IBraritoPlusPromoCampaign>();
    /// <summary>
    /// Throttles reloads triggered by promo lookups while the campaign list is empty.
    /// </summary>
    private DateTime _lastBraritoPlusPromoCampaignLoad = DateTime.MinValue;
    /// <summary>
    /// When no campaigns are held, a reload happens at most once per minute. For example, lookups
    /// at 10:00:00 and 10:00:30 trigger only one service call, while a lookup at 10:01:05 triggers
    /// another. Returns null when no campaign has the id.
    /// </summary>
    public IBraritoPlusPromoCampaign GetBraritoPlusPromoCampaign(int promoCampaignId)
    {
      if(_braritoPlusPromoCampaigns == null || !_braritoPlusPromoCampaigns.Any())
      {
        if(DateTime.Now > _lastBraritoPlusPromoCampaignLoad.AddMinutes(1))
        {
          _lastBraritoPlusPromoCampaignLoad = DateTime.Now;
          LoadSubscriptionProducts();
        }
      }

      return _braritoPlusPromoCampaigns?.FirstOrDefault(x => x.PromoCampaignId == promoCampaignId);
    }

    /// <summary>
    /// Calls the subscription service on every call and returns a new list, so callers can modify
    /// the result without touching the cached field. A null field yields an empty list.
    /// </summary>
    public List<ISubscriptionProduct> GetSubscriptionProducts()
    {
      LoadSubscriptionProducts();
      List<ISubscriptionProduct> list = new List<ISubscriptionProduct>();
      list.AddRange(_subscriptionProducts ?? new List<ISubscriptionProduct>());
      return list;
    }

    /// <summary>
    /// Searches in a fixed order and returns the first match. It checks the top-level movie
    /// products (rollups, MDVs and loose titles), then the Blu-ray, UHD and 4K HD titles flattened
    /// out of those movie products, then games, and finally the raw title dictionary. With
    /// excludeTitleRollup set, a matched rollup is replaced by its child with the same id (or
    /// null), and a matched MDV by its primary title.
    /// </summary>
    public IKioskProduct GetProduct(long productId, bool excludeTitleRollup)
    {
      IKioskProduct kioskProduct  = null;

      if (kioskProduct == null)
        kioskProduct = _movieProducts.FirstOrDefault(x => x.ProductId == productId);

      if (kioskProduct == null)
        kioskProduct = FilterToFormat(TitleType.Blu_ray, _movieProducts).FirstOrDefault(x => x.ProductId == productId);

      if (kioskProduct == null)
        kioskProduct = FilterToFormat(TitleType.UHD, _movieProducts).FirstOrDefault(x => x.ProductId == productId);

      if (kioskProduct == null)
        kioskProduct = FilterToFormat(TitleType._4K_HD, _movieProducts).FirstOrDefault(x => x.ProductId == productId);

      if (kioskProduct == null)
        kioskProduct = _gamesProducts.FirstOrDefault(x => x.ProductId == productId);

      if (kioskProduct == null)
      {
        _titleProducts.TryGetValue(productId, out var titleProduct);
        kioskProduct = titleProduct;
      }

      if (excludeTitleRollup)
      {
        if (kioskProduct is TitleRollupProduct titleRollupProduct)
          kioskProduct = titleRollupProduct.KioskProducts.FirstOrDefault(k => k.ProductId == productId);

        if (kioskProduct is MDVProduct mdvProduct)
          kioskProduct = mdvProduct.PrimaryTitle;

      }

      return kioskProduct;
    }

    /// <summary>
    /// Reserves one physical barcode per requested product that has no barcode yet. Requests that
    /// already carry a barcode are returned unchanged. A barcode already held by an earlier result
    /// in this call, or listed in excludeBarcodesList, is never handed out again. The result list
    /// is sorted by barcode at the end, so it does not keep the input order.
    /// </summary>
    public List<IBarcodeForProductResult> GetBarcodesForProducts(List<ISearchBarcodeForProduct> searchProducts, List<string> excludeBarcodesList)
    {
      List<IBarcodeForProductResult> barcodesForProductResults = new List<IBarcodeForProductResult>();

      if (searchProducts != null
          && searchProducts.Count > 0)
      {

        LogHelper.Instance.Log("GetBarcodesForProducts Begin.  searching for products: " + string.Join(", ", searchProducts.Select(x => x.ProductId).ToList()));

        IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
        
        foreach (var eachSearchProduct in searchProducts)
        {
          IBarcodeForProductResult barcodeForProductResult = new BarcodeForProductResult
          {
            ProductId = eachSearchProduct.ProductId,
            Barcode = eachSearchProduct.Barcode,
            Action = eachSearchProduct.Action
          };

          barcodesForProductResults.Add(barcodeForProductResult);

          // Only unassigned requests are resolved. A request arriving with a barcode keeps it and
          // is only logged.
          if (eachSearchProduct.Barcode == null)
          {
            // Set when at least one candidate barcode was skipped because it was taken or
            // excluded. This flag decides between Unvendable and OutOfStock when nothing can be
            // assigned.
            bool checkForVendableCheck = false;
            Dictionary<string, List<BarcodeAndTotalRents>> barcodeAndTotalRentsByStatus = new Dictionary<string, List<BarcodeAndTotalRents>>();

            // The product is resolved with rollups unwrapped, so the search reaches the concrete
            // title that owns the barcode dictionary.
            if (GetProduct(eachSearchProduct.ProductId, true) is ITitleProduct titleProduct)
            {
              if (titleProduct.BarCodeProducts != null)
              {
                foreach (var eachBarcodeProduct in titleProduct.BarCodeProducts.Values)
                {
                  /// 2016.07.13
                  ///
                  /// Possibly unnecessary, but this list means you'll only ever
                  /// assign one barCode per reserved product
                  ///
                  if (barcodesForProductResults.Any(x => x.Barcode == eachBarcodeProduct.Barcode))
                  {
                    checkForVendableCheck = true;
                    continue;
                  }

                  if (excludeBarcodesList != null && excludeBarcodesList.Contains(eachBarcodeProduct.Barcode))
                  {
                    checkForVendableCheck = true;
                    continue;
                  }

                  // A barcode with no inventory record counts as zero rentals.
                  int rentalCount = (int)(inventoryService.GetInventory(eachBarcodeProduct.Barcode)?.TotalRentalCount ?? 0);
                  BarcodeAndTotalRents barcodeAndTotalRents = new BarcodeAndTotalRents { Barcode = eachBarcodeProduct.Barcode, RentalCount = rentalCount };

                  // Candidates are grouped by their barcode status so that statuses can be tried
                  // in priority order below.
                  if (!barcodeAndTotalRentsByStatus.Keys.Contains(eachBarcodeProduct.Status))
                  {
                    barcodeAndTotalRentsByStatus[eachBarcodeProduct.Status] = new List<BarcodeAndTotalRents>();
                  }

                  barcodeAndTotalRentsByStatus[eachBarcodeProduct.Status].Add(barcodeAndTotalRents);
                }

                // Status priority: the first state with any candidate wins, and states not in this
                // list are never assigned.
                List<string> eachStateList = new List<string>();

                eachStateList.Add("Known");
                eachStateList.Add("Thinned");
                eachStateList.Add("Redeployment");
                eachStateList.Add("Rebalancing");

                foreach (string eachState in eachStateList)
                {
                  if (this.TryAssignBarcodeFromList(barcodeAndTotalRentsByStatus, eachState, barcodeForProductResult))
                  {
                    break;
                  }
                }

                // No barcode was assigned. If a candidate was passed over only because it was
                // taken or excluded, the line becomes Unvendable; otherwise it becomes OutOfStock.
                if (string.IsNullOrEmpty(barcodeForProductResult.Barcode))
                {
                  if (checkForVendableCheck)
                  {
                    LogHelper.Instance.Log(string.Format("> WARNING: Last Barcode Not Reservable for product id: {0}", eachSearchProduct.ProductId));
                    //expected behavior: when we set these lineitems to a status that OMS will know how to respond to
                    barcodeForProductResult.Status = LineItemStatus.Unvendable;
                  }
                  else
                  {
                    LogHelper.Instance.Log(string.Format(">  WARNING: No vendable barcodes found for product id: {0}", eachSearchProduct.ProductId));
                    //expected behavior: when we set these lineitems to a status that OMS will know how to respond to
                    barcodeForProductResult.Status = LineItemStatus.OutOfStock;
                  }

                }
              }
            }
            else
            {
              LogHelper.Instance.Log(">  Warning: Unable to find title product for barcode: " + eachSearchProduct.Barcode);
            }
          }
          else
          {
            LogHelper.Instance.Log(string.Format(">  Barcode {0} was ALREADY assigned to product : {1} ", barcodeForProductResult.Barcode, barcodeForProductResult.ProductId));
          }
        }

        LogHelper.Instance.Log("GetBarcodesForProducts End.");
      }

      // A null barcode sorts as an empty string, so unassigned results come first.
      barcodesForProductResults.Sort((a, b) => (a.Barcode ?? "").CompareTo(b.Barcode ?? ""));

      return barcodesForProductResults;
    }

    /// <summary>
    /// Picks a barcode from the given status bucket. Purchases take the least-rented copy, and
    /// every other action takes the most-rented one. For example, with [(A,5),(B,2),(C,5)], a Buy
    /// picks B, while a rental picks A as the first copy with the maximum of 5. Ties go to the
    /// earliest in the list. Returns true once the result holds a non-empty barcode, so an earlier
    /// assignment also counts.
    /// </summary>
    private bool TryAssignBarcodeFromList(Dictionary<string, List<BarcodeAndTotalRents>> barcodeAndTotalRentsByStatus, string status, IBarcodeForProductResult barcodeForProductResult)
    {
      if (barcodeAndTotalRentsByStatus != null
          && barcodeAndTotalRentsByStatus.TryGetValue(status, out var barcodeAndTotalRents)
          && barcodeAndTotalRents.Count > 0
          )
      {

        if (barcodeForProductResult.Action == RentalShoppingCartItemAction.Buy)
        {
          barcodeForProductResult.Barcode = barcodeAndTotalRents.First(x => x.RentalCount == barcodeAndTotalRents.Min(y => y.RentalCount)).Barcode;
        }
        else
        {
          barcodeForProductResult.Barcode = barcodeAndTotalRents.First(x => x.RentalCount == barcodeAndTotalRents.Max(y => y.RentalCount)).Barcode;
        }

        barcodeForProductResult.BarcodeAssigned = true;
        // Clears any Unvendable or OutOfStock status set for this result.
        barcodeForProductResult.Status = null;
        LogHelper.Instance.Log(string.Format(">  Barcode {0} selected for product: {1} ", barcodeForProductResult.Barcode, barcodeForProductResult.ProductId));
      }

      return !string.IsNullOrEmpty(barcodeForProductResult?.Barcode);
    }

    /// <summary>
    /// Rebuilds MovieTitles and gives each title's product group a 1-based position. Any exception
    /// is logged and swallowed, which can leave the list partly filled.
    /// </summary>
    private void LoadMovieTitles()
    {
      try
      {
        MovieTitles.Clear();

        // Keeps profile titles whose type belongs to the movie family, except UHD.
        var titles = ProfileDataInstance.Titles.Where(pair =>
        {
          var type = TitleProduct.GetTitleTypeFromProductTypeId(pair.Value.ProductTypeId);

          if (type.ToFamily() != TitleFamily.Movies)
            return false;

          if (type == TitleType.UHD)
            return false;

          return true;
        }).Select(pair => pair.Value).ToList();

        // Flattens title-type product groups into (group, product id) pairs for the join below.
        var productGroups = ProfileDataInstance.ProductGroups.Where(pair => pair.Value.ProductGroupTypeId == (int)ProductGroupTypes.Title).Select(pair => pair.Value).ToList().SelectMany(tr => tr.ProductIds, (pg, p) => new { pg, p });

        // A title appears once per title group containing it. Ordering is by sort date descending
        // (a missing date counts as now, so it sorts near the top), then box office gross, then
        // lowercased name, both descending.
        var maximizeSelect = (from t in titles
                              join tr in productGroups on t.ProductId equals tr.p
                              orderby (t.SortDate ?? DateTime.Now) descending, t.BoxOfficeGross descending, t.SortName.ToLower() descending
                              select new { t, tr.pg }).ToList();

        maximizeSelect.ForEach(tpg =>
        {
          // If a title matched several groups, it keeps the group assigned last.
          tpg.t.ProductGroup = tpg.pg;
        });

        MovieTitles.AddRange(maximizeSelect.Select(tpg => tpg.t).Where(t => t.IsRentable).ToList());

        // Numbers groups by the first appearance of any of their titles. For example, titles in
        // groups G7, G3, G7, G9 give G7=1, G3=2 and G9=3.
        var ProductGroupOrder = new Dictionary<long, int>();
        var position = 1;
        MovieTitles.ForEach(mt =>
        {
          if (!ProductGroupOrder.ContainsKey(mt.ProductGroup.ProductGroupId))
            ProductGroupOrder[mt.ProductGroup.ProductGroupId] = position++;

          mt.ProductGroup.SortOrderPosition = ProductGroupOrder[mt.ProductGroup.ProductGroupId];
        });
      }
      catch (Exception ex)
      {
        LogHelper.Instance.LogException("KioskProductView.LoadMovieTitles - an unhandled exception occurred", ex);
      }

    } 

    /// <summary>
    /// Browse query pipeline. It selects by family and format, then narrows by genre, rating, cart
    /// include/exclude and type/discount rules. The ADA view flattens to individual titles. Price
    /// filters follow: for Buy either bound is enough, while Rent needs both bounds. The studio
    /// filter applies only in Rent. The main filter runs again on the final list, which is then
    /// ordered by OrderList.
    /// </summary>
    public List<IKioskProduct> GetProducts(BrowseViewFilter browseFilter, TitleFamily titleFamily,
        TitleType titleType, BrowseSort browseSort, long? genreFilter = null, long? ratingFilter = null, List<long> include = null, List<long> exclude = null,
        bool isADAView = false, decimal? priceRangeLow = null, decimal? priceRangeHigh = null, string studio = null, List<TitleType> excludeTitleTypes = null, bool excludeDiscountRestriction = false)
    {
      List<ITitleProduct> list = new List<ITitleProduct>();
      list = FilterByTitleFamily(browseFilter, titleFamily, new List<TitleType>() { titleType }, list);

      if (genreFilter != null)
      {
        list = (from item in list
                where ApplyGenreFilter(item, (long)genreFilter)
                select item).ToList();
      }


      if (ratingFilter != null)
      {
        list = (from item in list
                where ApplyRatingFilter(item, (long)ratingFilter)
                select item).ToList();
      }


      if ((include != null && include.Count > 0) ||
            (exclude != null && exclude.Count > 0) ||
            (excludeTitleTypes != null && excludeTitleTypes.Count > 0) ||
            excludeDiscountRestriction == true)
      {
        list = FilterInCarts(list, include, exclude, excludeTitleTypes, excludeDiscountRestriction);
      }

      if (isADAView == true)
      {
        list = FilterToTitles(list);
      }


      if (browseFilter == BrowseViewFilter.Buy && (priceRangeHigh != null || priceRangeLow != null))
      {
        list = list.Where(item => FilterByPrice(item, priceRangeLow, priceRangeHigh)).ToList<ITitleProduct>();
      }

      if (browseFilter == BrowseViewFilter.Rent && priceRangeLow != null && priceRangeHigh != null)
      {
        list = list.Where(item => FilterByRentalPrice(item, priceRangeLow, priceRangeHigh)).ToList<ITitleProduct>();
      }


      if (browseFilter == BrowseViewFilter.Rent && studio != null)
      {
        list = list.Where(item => FilterByStudio(item, studio)).ToList<ITitleProduct>();
      }

      list = ApplyMainFilter(list, browseFilter);

      return list.OrderList(browseSort, browseFilter, MovieTitles).Select(item => item as IKioskProduct).ToList();
    }

    /// <summary>
    /// Appends matching products to the given list and may return a new list. An empty or null type
    /// list, or one containing Cart, means every type. Movies with specific types are flattened out
    /// of rollups by format, so each item is a single-format title. Otherwise rollup-level items
    /// are kept, and the type filter is applied to the top-level item's own TitleType.
    /// </summary>
    private List<ITitleProduct> FilterByTitleFamily(BrowseViewFilter browseFilter, TitleFamily titleFamily, List<TitleType> titleTypes, List<ITitleProduct> list, bool includeTitleTypes = true)
    {
      bool allTitleTypes = titleTypes == null || titleTypes.Count == 0 || titleTypes.Contains(TitleType.Cart);

      if (titleFamily == TitleFamily.Movies && !allTitleTypes)
      {
        list.AddRange(FilterToFormat(titleTypes, _movieProducts, includeTitleTypes).Where(item => ApplyMainFilter(item, browseFilter)).Select(item => item as ITitleProduct));
      }
      else
      {
        if (titleFamily == TitleFamily.All || titleFamily == TitleFamily.Movies)
        {
          list.AddRange(_movieProducts.Where(item => ApplyMainFilter(item, browseFilter)).Select(item => item as ITitleProduct));
        }

        if (titleFamily == TitleFamily.All || titleFamily == TitleFamily.Games)
        {
          list.AddRange(_gamesProducts.Where(item => ApplyMainFilter(item, browseFilter)).Select(item => item as ITitleProduct));
        }

        if (!allTitleTypes)
        {
          list = list.Where(item => ApplyTitleTypeFilter(item, titleTypes, includeTitleTypes)).ToList();
        }
      }

      return list;
    }

    /// <summary>
    /// Candidate titles for a customer offer. An include list takes precedence: it picks top-level
    /// movie and game products by id without the browse filter. Otherwise family and type filtering
    /// runs under a Buy or Rent view. The result then goes through exclusion, an in-stock check and
    /// an age cutoff. Rent offers also get deal handling. The final list is ordered by release
    /// date.
    /// </summary>
    public List<ITitleProduct> GetProductsForCustomerOffer(TitleFamily titleFamily,
        List<TitleType> titleTypes, bool includeTitleTypes, List<long> include, List<long> exclude, TimeSpan? includeOlderThan, bool isAdaView, bool isPurchase)
    {
      var products = new List<ITitleProduct>();
      if (include == null || include.Count == 0)
      {
        // This test fixes the issue of movies coming up as purchasable that shouldn't be (SEE W-17224)
        var viewFilter = isPurchase ? BrowseViewFilter.Buy : BrowseViewFilter.Rent;
        products = FilterByTitleFamily(viewFilter, titleFamily, titleTypes, products, includeTitleTypes);
      }
      else
      {
        products.AddRange(_movieProducts.Where(p => include.Contains(p.ProductId)));
        products.AddRange(_gamesProducts.Where(p => include.Contains(p.ProductId)));
      }

      if (exclude != null && exclude.Count > 0)
      {
        products = products.Where(i => !exclude.Contains(i.ProductId)).ToList();
      }

      products = products.Where(i => i.InStock).ToList();

      if (includeOlderThan != null)
      {
        // Only whole days count. For example, a 30-day span on the 31st gives a cutoff of the 1st,
        // and only titles released strictly before the 1st remain. A title without a release date
        // is dropped.
        var cutoffDate = DateTime.Now.Date.AddDays(0 - (includeOlderThan.Value.Days));
        products = products.Where(i => i.ReleaseDate != null && i.ReleaseDate < cutoffDate).ToList();
      }

      //if this is a rent offer then we need to include titles that have a deal in the customer offer flow as we'll be modifying them to rentals
      if (!isPurchase)
      {
        // Non-deal children of deal rollups are added first, so they survive the blanket deal
        // removal that follows.
        var hasDealRollups = products.Where(i => i.HasDeal && i is TitleRollupProduct).SelectMany(r => ((TitleRollupProduct)r).KioskProducts.Where(k => !k.HasDeal)).ToList();
        products.AddRange(hasDealRollups);
        //final blanket filter on all titles that HasDeal == true
        products = products.Where(i => !i.HasDeal).ToList();
      }

      if (isAdaView)
        products = FilterToTitles(products);

      return products.OrderList(BrowseSort.ReleaseDate, BrowseViewFilter.Rent, MovieTitles);
    }

    /// <summary>
    /// Fills up to maxCarouselItems from release-date-ordered movies. Action/adventure titles come
    /// first, then comedy/family/animation, then drama, each skipping titles already taken. For
    /// example, with a maximum of 10 and 6 action titles, up to 4 comedy titles are added and drama
    /// fills whatever remains. Each Take count is computed when its query is built, after the
    /// earlier groups were added.
    /// </summary>
    public List<IKioskProduct> GetCarouselProducts(int maxCarouselItems)
    {
      List<IKioskProduct> resultList = new List<IKioskProduct>();

      var modifiedMovies = _movieProducts.OrderList(BrowseSort.ReleaseDate, BrowseViewFilter.Rent, MovieTitles).ToList();

      var actionsTitles = modifiedMovies.Where(x => IsCarouselViewable(x, Genres.ActionAdventure) && !resultList.Contains(x)).Take(maxCarouselItems);
      if (actionsTitles != null)
      {
        actionsTitles.ForEach(resultList.Add);
      }

      var comedyTitles = modifiedMovies.Where(x => IsCarouselViewable(x, Genres.ComedyFamilyAnimation) && !resultList.Contains(x)).Take(maxCarouselItems - resultList.Count);
      if (comedyTitles != null)
      {
        comedyTitles.ForEach(resultList.Add);
      }

      var dramaTitles = modifiedMovies.Where(x => IsCarouselViewable(x, Genres.Drama) && !resultList.Contains(x)).Take(maxCarouselItems - resultList.Count);
      if (dramaTitles != null)
      {
        dramaTitles.ForEach(resultList.Add);
      }

      return resultList.Take(maxCarouselItems).ToList();
    }

    /// <summary>
    /// Rollups qualify if any child is out of stock, and loose titles qualify if they are out of
    /// stock. MDV products without a rollup are not checked.
    /// </summary>
    public List<ITitleProduct> GetOutOfStockMovies()
    {
      var results = new List<ITitleProduct>();
      results.AddRange(_titleRollupProducts.Values.Where(r => r.IsMovie && r.KioskProducts.Any(p => !p.InStock)));
      results.AddRange(_titlesWithNoRollup.Where(t => t.IsMovie && !t.InStock));
      return results;
    }

    /// <summary>
    /// Counts top-level game products, so a rollup counts once no matter how many formats it holds.
    /// </summary>
    public int GetInStockGameCount()
    {
      if (_gamesProducts == null)
        return 0;

      return _gamesProducts.Count(x => IsRentable(x));
    }

    /// <summary>
    /// Requires the product to be rentable and in stock, to have an image file and not be
    /// SellThruNew, and, when a genre is given, to list that genre. One product id is always
    /// refused.
    /// </summary>
    private bool IsCarouselViewable(ITitleProduct titleProduct, Genres? genre)
    {
      if (!IsRentable(titleProduct))
        return false;

      if (titleProduct.ProductId == 1139) return false;

      return (String.IsNullOrEmpty(titleProduct.ImageFile) == false
                          && titleProduct.SellThruNew == false
                          && (genre == null
                              || (titleProduct.Genres != null && titleProduct.Genres.Contains((long)genre.Value))));
    }

    private bool IsRentable(ITitleProduct titleProduct)
    {
      return titleProduct != null && titleProduct.IsRentableAndInStock;
    }

    private bool IsSellable(IKioskProduct kioskProduct)
    {
      ITitleProduct title = kioskProduct as ITitleProduct;
      if (title == null)
        return false;

      return title.IsSellableAndInStock;
    }

    /// <summary>
    /// Scans rollup values for the group id; returns null when none matches.
    /// </summary>
    public IKioskProduct GetTitleRollupProduct(long productGroupId)
    {
      return _titleRollupProducts.Where(item => item.Value.ProductGroupId == productGroupId).Select(item => item.Value).FirstOrDefault();
    }

    /// <summary>
    /// Same search order as GetProduct, matching on barcode ownership. A rollup hit is unwrapped to
    /// the child holding the barcode. An MDV hit is returned as is.
    /// </summary>
    public IKioskProduct GetProductByBarcode(string barcode)
    {
      IKioskProduct kioskProduct = null;

      if (kioskProduct == null)
        kioskProduct = _movieProducts.FirstOrDefault(x => x.BarCodeProducts?.ContainsKey(barcode) == true);

      if (kioskProduct == null)
        kioskProduct = FilterToFormat(TitleType.Blu_ray, _movieProducts).FirstOrDefault(x => x.BarCodeProducts?.ContainsKey(barcode) == true);

      if (kioskProduct == null)
        kioskProduct = FilterToFormat(TitleType.UHD, _movieProducts).FirstOrDefault(x => x.BarCodeProducts?.ContainsKey(barcode) == true);

      if (kioskProduct == null)
        kioskProduct = FilterToFormat(TitleType._4K_HD, _movieProducts).FirstOrDefault(x => x.BarCodeProducts?.ContainsKey(barcode) == true);

      if (kioskProduct == null)
        kioskProduct = _gamesProducts.FirstOrDefault(x => x.BarCodeProducts?.ContainsKey(barcode) == true);

      if (kioskProduct is TitleRollupProduct titleRollupProduct)
          kioskProduct = titleRollupProduct.KioskProducts.FirstOrDefault(k => k.BarCodeProducts?.ContainsKey(barcode) == true);

      return kioskProduct;
    }

    /// <summary>
    /// Runs only when at least one of the three lists is non-null, and then always flattens rollups
    /// to individual titles first. A non-empty include list wins over exclude: only one of the two
    /// is applied.
    /// </summary>
    private List<ITitleProduct> FilterInCarts(List<ITitleProduct> list, List<long> include, List<long> exclude, List<TitleType> excludeTitleTypes, bool excludeDiscountRestriction)
    {
      if (include != null || exclude != null || excludeTitleTypes != null)
      {
        list = FilterToTitles(list);

        if (include != null && include.Count() > 0)
        {
          list = (from item in list
                  where item.HasTitle(include)
                  select item).ToList();
        }
        else if (exclude != null && exclude.Count() > 0)
        {
          list = (from item in list
                  where !item.HasTitle(exclude)
                  select item).ToList();
        }
        if (excludeTitleTypes != null && excludeTitleTypes.Count() > 0)
        {
          list = (from item in list
                  where !excludeTitleTypes.Contains(item.TitleType)
                  select item).ToList();

        }
        if (excludeDiscountRestriction)
        {
          list = (from item in list
                  where item.DiscountRestriction == DiscountRestriction.None
                  select item).ToList();
        }
      }
      return list;
    }

    /// <summary>
    /// Recursively replaces rollups with their children. It keeps MDV and title products and drops
    /// any other product kind.
    /// </summary>
    private List<ITitleProduct> FilterToTitles(List<ITitleProduct> kioskProducts)
    {
      List<ITitleProduct> retList = new List<ITitleProduct>();

      kioskProducts.ForEach(item =>
      {
        if (item is TitleRollupProduct)
        {
          retList.AddRange(FilterToTitles(((TitleRollupProduct)item).KioskProducts));
        }

        if (item is MDVProduct || item is TitleProduct)
        {
          retList.Add(item);
        }

      });

      return retList;
    }

    private List<ITitleProduct> FilterToFormat(TitleType titleType, List<ITitleProduct> kioskProducts)
    {
      return FilterToFormat(new List<TitleType>() { titleType }, kioskProducts);
    }

    /// <summary>
    /// Recursively flattens rollups and keeps MDV and title products whose TitleType is in the
    /// list, or not in it when includeTitleTypes is false.
    /// </summary>
    private List<ITitleProduct> FilterToFormat(List<TitleType> titleTypes, List<ITitleProduct> kioskProducts, bool includeTitleTypes = true)
    {
      List<ITitleProduct> retList = new List<ITitleProduct>();

      kioskProducts.ForEach(item =>
      {
        if (item is TitleRollupProduct)
        {
          retList.AddRange(FilterToFormat(titleTypes, ((TitleRollupProduct)item).KioskProducts, includeTitleTypes));
        }

        if (item is MDVProduct)
        {
          if(includeTitleTypes && titleTypes.Contains(((MDVProduct)item).TitleType) ||
            (!includeTitleTypes && !titleTypes.Contains(((MDVProduct)item).TitleType)))
          {
            retList.Add(item);
          }
        }

        if (item is TitleProduct)
        {
          if(includeTitleTypes && titleTypes.Contains(((TitleProduct)item).TitleType) ||
            (!includeTitleTypes && !titleTypes.Contains(((TitleProduct)item).TitleType)))
          {
            retList.Add(item);
          }
        }

      });

      return retList;
    }

    private bool ApplyTitleTypeFilter(ITitleProduct titleProduct, List<TitleType> titleTypes, bool includeTitleTypes = true)
    {
      return (includeTitleTypes && titleTypes.Contains(titleProduct.TitleType) ||
              !includeTitleTypes && !titleTypes.Contains(titleProduct.TitleType));
    }

    private bool ApplyGenreFilter(ITitleProduct titleProduct, long genreFilter)
    {
      return titleProduct.Genres.Contains(genreFilter);
    }

    private bool ApplyRatingFilter(ITitleProduct titleProduct, long ratingFilter)
    {
      return titleProduct.RatingId == ratingFilter;
    }

    /// <summary>
    /// A rollup passes if any child passes. Missing bounds default to 0.01 and decimal.MaxValue, so
    /// a zero-priced item never passes. The item must also be sellable and in stock.
    /// </summary>
    private bool FilterByPrice(ITitleProduct item, decimal? priceRangeLow, decimal? priceRangeHigh)
    {
      bool b = false;

      if (item is TitleRollupProduct)
      {
        var titleRollupProduct = (TitleRollupProduct)item;
        titleRollupProduct.KioskProducts.ForEach(titleProduct =>
        {
          b = b ||
              (titleProduct.IsSellableAndInStock &&
              titleProduct.PurchasePrice >= (priceRangeLow ?? 0.01M) &&
              titleProduct.PurchasePrice <= (priceRangeHigh ?? decimal.MaxValue));
        }

        );
      }
      else
      {
        b = (item.IsSellableAndInStock &&
              item.PurchasePrice >= (priceRangeLow ?? 0.01M) &&
              item.PurchasePrice <= (priceRangeHigh ?? decimal.MaxValue));
      }

      return b;
    }

    /// <summary>
    /// Uses the InitialNight price of the first rental price record. With no records the price is
    /// 0.00, which fails the default 0.01 lower bound. As in FilterByPrice, a rollup passes if any
    /// child does.
    /// </summary>
    private bool FilterByRentalPrice(ITitleProduct item, decimal? priceRangeLow, decimal? priceRangeHigh)
    {
      bool b = false;

      if (item is TitleRollupProduct)
      {
        var titleRollupProduct = (TitleRollupProduct)item;
        titleRollupProduct.KioskProducts.ForEach(titleProduct =>
        {
          decimal price = titleProduct.RentalPriceRecords != null && titleProduct.RentalPriceRecords.Count > 0 ? titleProduct.RentalPriceRecords[0].InitialNight : 0.00m;
          b = b ||
              (titleProduct.IsRentableAndInStock &&
              price >= (priceRangeLow ?? 0.01M) &&
              price <= (priceRangeHigh ?? decimal.MaxValue));
        }

        );
      }
      else
      {
        decimal price = item.RentalPriceRecords != null && item.RentalPriceRecords.Count > 0 ? item.RentalPriceRecords[0].InitialNight : 0.00m;
        b = (item.IsRentableAndInStock &&
              price >= (priceRangeLow ?? 0.01M) &&
              price <= (priceRangeHigh ?? decimal.MaxValue));
      }

      return b;
    }

    /// <summary>
    /// The studio comparison ignores case by lowercasing both sides.
    /// </summary>
    private bool FilterByStudio(ITitleProduct titleProduct, string studio)
    {
      return titleProduct.Studio.ToLower() == studio.ToLower();
    }

    private List<ITitleProduct> ApplyMainFilter(List<ITitleProduct> list, BrowseViewFilter browseFilter)
    {
      return list.Where((kioskProduct => ApplyMainFilter(kioskProduct, browseFilter))).ToList();
    }

    /// <summary>
    /// A product must be rentable, sellable or coming soon, and it must be in stock, marked to show
    /// when out of stock, or coming soon. It must also pass the browse filter for the chosen view.
    /// </summary>
    public bool ApplyMainFilter(ITitleProduct titleProduct, BrowseViewFilter browseFilter)
    {
      return (titleProduct.IsRentable
                  || titleProduct.IsSellable
                  || (titleProduct.ComingSoon == true)) // coming soon passes through all other filters intentionally so we should identify 
                                                        // those out of date coming soon titles and display them on the catalog.
             && ((titleProduct.InStock
                  || titleProduct.ShowOutOfStock)
                  || (titleProduct.ComingSoon == true)) // coming soon passes through all other filters intentionally so we should identify 
                                                        // those out of date coming soon titles and display them on the catalog.
             && ApplyBrowseFilter(titleProduct, browseFilter);
    }

    /// <summary>
    /// Rent, Deals and SubscriptionOffers need a product that is rentable and in stock or shown
    /// when out of stock. Deals also needs HasDeal, and SubscriptionOffers needs plus eligibility.
    /// Buy needs sellable and in stock, and Soon needs only ComingSoon. Any other view value
    /// rejects everything.
    /// </summary>
    private bool ApplyBrowseFilter(ITitleProduct titleProduct, BrowseViewFilter browseFilter)
    {
      if ((browseFilter == BrowseViewFilter.Rent && (IsRentable(titleProduct) || titleProduct.ShowOutOfStock) )|| 
        (browseFilter == BrowseViewFilter.Soon && titleProduct.ComingSoon) || 
        (browseFilter == BrowseViewFilter.Deals && titleProduct.HasDeal && (IsRentable(titleProduct) || titleProduct.ShowOutOfStock)) || 
        (browseFilter == BrowseViewFilter.Buy && IsSellable(titleProduct)) || 
        (browseFilter == BrowseViewFilter.SubscriptionOffers && titleProduct.IsBraritoPlusEligible && (IsRentable(titleProduct) || titleProduct.ShowOutOfStock)))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// A missing rating id counts as 999, so unrated titles pass only when the rating limit is at
    /// least 999.
    /// </summary>
    private bool ApplyGameRatingFilter(ITitleProduct titleProduct, Ratings rating)
    {
      return titleProduct.RatingId.GetValueOrDefault(999) <= (long)rating;
    }


    /// <summary>
    /// Base set of every loaded title product, keyed by product id. MDV and rollup products are
    /// built from it.
    /// </summary>
    private Dictionary<long, ITitleProduct> _titleProducts = new Dictionary<long, ITitleProduct>();

    private void LoadTitleProducts()
    {
      _titleProducts.Clear();

      // Each cache entry becomes a title product only if the profile has the title too.
      LogHelper.Instance.Log("Loading {0} Title Products from cache",CacheDataInstance.Titles.Count);
      CacheDataInstance.Titles.ToList().ForEach(pair =>
      {
        AddTitleProduct(pair.Value);
      });
    }

    /// <summary>
    /// Returns null when the profile has no such title or the product already exists. Callers treat
    /// null as nothing new.
    /// </summary>
    private TitleProduct AddTitleProduct(TitleCache titleCache)
    {
      if (!ProfileDataInstance.Titles.TryGetValue(titleCache.ProductId, out var title))
      {
        LogHelper.Instance.Log("KioskProductView.AddTitleProduct - Profile title {0} not found", titleCache.ProductId);
        return null;
      }

      return AddTitleProduct(title, titleCache, (TitleType)title.ProductTypeId, ProfileDataInstance);
    }

    /// <summary>
    /// Duplicates are refused, so the first product created for an id stays in place.
    /// </summary>
    private TitleProduct AddTitleProduct(Title title, TitleCache titleCache, TitleType titleType, IProfileDataInstance profile)
    {
      if (_titleProducts.ContainsKey(titleCache.ProductId))
      {
        LogHelper.Instance.Log("KioskProductView.AddTitleProduct - Title product {0} already exists", titleCache.ProductId);
        return null;
      }

      var titleProduct = new TitleProduct(title, titleCache, (TitleType)title.ProductTypeId, ProfileDataInstance, _store, _storeManager);
      _titleProducts[titleProduct.ProductId] = titleProduct;

      return titleProduct;
    }

    public Dictionary<long, ITitleProduct> TitleProducts
    {
      get { return _titleProducts; }
    }

    private void AddMissingProductIds(List<long> Ids)
    {
      AddMissingProductIds(Ids, false);
    }

    /// <summary>
    /// Fills in siblings of a product group. Without force, nothing happens unless at least one id
    /// is already loaded, so groups entirely outside the cache stay unloaded. Each missing id gets
    /// a new cache entry and title product, and ids missing from the profile are skipped. With
    /// force, each new title also gets its MDV group and title rollup created.
    /// </summary>
    private void AddMissingProductIds(List<long> Ids, bool force)
    {
      if (force || Ids.Any(id => _titleProducts.ContainsKey(id)))
      {
        Ids.ForEach(id =>
       {
         //if the title product isn't in the list
         if (!_titleProducts.ContainsKey(id))
         {
           //find the profile title
           if (!ProfileDataInstance.Titles.TryGetValue(id, out var title))
           {
             LogHelper.Instance.Log("KioskProductView.AddMissingProductIds - Product id {0} not found", id);
             return;
           }

           LogHelper.Instance.Log("KioskProductView.AddMissingProductIds - ProductId {0}", id);

           var titleCache = CacheDataInstance.AddTitleCache(id);

           var titleProduct = AddTitleProduct(title, titleCache, (TitleType)title.ProductTypeId, ProfileDataInstance);

           if (force && titleProduct != null)
           {
             AddMDVProduct(titleProduct);
             AddTitleRollupProduct(titleProduct);
           }
         }
       });
      }

    }


    /// <summary>
    /// Multi-disc products keyed by product group id. Rollups take this dictionary, so it must be
    /// filled before them.
    /// </summary>
    private Dictionary<long, MDVProduct> _mdvProducts = new Dictionary<long, MDVProduct>();

    /// <summary>
    /// Builds an MDV product for every stacking group that has at least one loaded title, loading
    /// the group's missing titles first so the MDV sees all its discs.
    /// </summary>
    private void LoadMDVProducts()
    {
      _mdvProducts.Clear();

      ProfileDataInstance.ProductGroups.Where(pair => pair.Value.ProductGroupTypeId == (int)ProductGroupTypes.Stacking).ToList()
      .ForEach(pair =>
      {
        //If we find a product in this MDV product group that is in the cache we should ensure the other products are in the cache
        if (pair.Value.ProductIds.Any(id => _titleProducts.ContainsKey(id)))
        {
          AddMissingProductIds(pair.Value.ProductIds);

          var mdvProduct = new MDVProduct(pair.Value, _titleProducts, ProfileDataInstance, _store);
          _mdvProducts[mdvProduct.ProductGroupId] = mdvProduct;
        }
      });
    }

    /// <summary>
    /// Same construction as _mdvProducts for the workaround group type, kept separate. Rollups are
    /// built from _mdvProducts only, so these never appear as rollup children.
    /// </summary>
    private Dictionary<long, MDVProduct> _mdvWorkaroundProducts = new Dictionary<long, MDVProduct>();

    private void LoadMDVWorkaroundProducts()
    {
      _mdvWorkaroundProducts.Clear();

      ProfileDataInstance.ProductGroups.Where(pair => pair.Value.ProductGroupTypeId == (int)ProductGroupTypes.StackingWorkaround).ToList()
      .ForEach(pair =>
      {
        //If we find a product in this MDV product group that is in the cache we should ensure the other products are in the cache
        if (pair.Value.ProductIds.Any(id => _titleProducts.ContainsKey(id)))
        {
          AddMissingProductIds(pair.Value.ProductIds);

          var mdvProduct = new MDVProduct(pair.Value, _titleProducts, ProfileDataInstance, _store);
          _mdvWorkaroundProducts[mdvProduct.ProductGroupId] = mdvProduct;
        }
      });
    }

    /// <summary>
    /// Returns the first product group with type id 3 that contains the product, or null when the
    /// profile has no groups or none match.
    /// </summary>
    public ProductGroup GetMDVProductGroup(long productId)
    {
      ProductGroup mdvProductGroup = null;
      if (ProfileDataInstance?.ProductGroups != null)
        mdvProductGroup = ProfileDataInstance.ProductGroups
                                              .Where(pair => pair.Value.ProductGroupTypeId == 3 && pair.Value.ProductIds.Contains(productId))
                                              .Select(pair => pair.Value).FirstOrDefault();
      return mdvProductGroup;
    }

    /// <summary>
    /// Finds barcodes that exceed the disc count of the least-stocked disc in each stacking group.
    /// Each disc's barcodes are sorted by ascending rental count, and the extras beyond the minimum
    /// are returned, so the most-rented copies are reported. For example, disc one with counts
    /// [1,4,7] and disc two with two barcodes gives a minimum of 2, so disc one's copy with 7
    /// rentals is returned.
    /// </summary>
    public List<string> GetAllUnmatchedMultiDiscBarcodes()
    {
      var results = new List<string>();
      var mdvProductGorups = ProfileDataInstance.ProductGroups
                             .Where(x => x.Value.ProductGroupTypeId == (int)ProductGroupTypes.Stacking);
      if (mdvProductGorups != null)
      {
        var inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
        foreach (var eachMdvProductGroup in mdvProductGorups)
        {
          if (eachMdvProductGroup.Value?.ProductIds != null)
          {
            var productIds = eachMdvProductGroup.Value?.ProductIds;
            var productAndBarcodesList = GetProductGroupBarcodes(inventoryService, productIds);

            // Products that cannot be resolved still contribute an empty list, which makes the
            // minimum zero and reports every barcode of the other discs.
            var minimumBarcodeCount = productAndBarcodesList.Min(x => x.BarcodesAndRentalCounts.Count);

            // Single-product groups have nothing to match against and are skipped.
            if (productAndBarcodesList.Count > 1)
            {
              if (productAndBarcodesList.Any(x => x.BarcodesAndRentalCounts.Count != minimumBarcodeCount))
              {
                foreach (var eachProductAndBarcode in productAndBarcodesList)
                {
                  if (eachProductAndBarcode.BarcodesAndRentalCounts.Count > minimumBarcodeCount)
                  {
                    for (var index = minimumBarcodeCount; index < eachProductAndBarcode.BarcodesAndRentalCounts.Count; index++)
                    {
                      results.Add(eachProductAndBarcode.BarcodesAndRentalCounts[index].Barcode);
                    }

                  }
                }
              }
            }
          }
        }
      }
      return results;
    }

    /// <summary>
    /// One entry per group product id, holding its barcodes sorted by rental count.
    /// </summary>
    private class ProductAndBarcodes
    {
      public ProductAndBarcodes()
      {
        this.BarcodesAndRentalCounts = new List<BarcodeAndRentalCount>();
      }

      public long ProductId { get; set; }
      public List<BarcodeAndRentalCount> BarcodesAndRentalCounts { get; set; }
    }

    private class BarcodeAndRentalCount
    {
      public string Barcode { get; set; }
      public int RentalCount { get; set; }
    }

    /// <summary>
    /// Produces one entry per product id in input order, even when the product or its barcode
    /// dictionary is missing. A barcode without an inventory record keeps a rental count of 0.
    /// </summary>
    private List<ProductAndBarcodes> GetProductGroupBarcodes(IInventoryService inventoryService, List<long> productIds)
    {
      var results = new List<ProductAndBarcodes>();
      foreach (var eachProductId in productIds)
      {
        var productAndBarcodes = new ProductAndBarcodes { ProductId = eachProductId };
        if (GetProduct(eachProductId, true) is ITitleProduct titleProduct && titleProduct.BarCodeProducts != null)
        {
          foreach (var eachBarcodeProductEntry in titleProduct.BarCodeProducts)
          {
            if (eachBarcodeProductEntry.Value != null)
            {
              var barcodeAndRentalCount = new BarcodeAndRentalCount { Barcode = eachBarcodeProductEntry.Value.Barcode };
              var inventory = inventoryService.GetInventory(eachBarcodeProductEntry.Value.Barcode);
              if (inventory != null)
              {
                barcodeAndRentalCount.RentalCount = (int)inventory.TotalRentalCount;
              }
              productAndBarcodes.BarcodesAndRentalCounts.Add(barcodeAndRentalCount);
            }
          }
        }
        productAndBarcodes.BarcodesAndRentalCounts.Sort((a, b) => a.RentalCount.CompareTo(b.RentalCount));
        results.Add(productAndBarcodes);
      }
      return results;
    }

    /// <summary>
    /// Returns null when the title belongs to no MDV group or the group's MDV already exists.
    /// Otherwise it loads the group's missing siblings before building, so the new MDV covers every
    /// disc.
    /// </summary>
    private MDVProduct AddMDVProduct(TitleProduct titleProduct)
    {
      ProductGroup productGroup = GetMDVProductGroup(titleProduct.ProductId);
      if (productGroup == null)
        return null;


      if (_mdvProducts.ContainsKey(productGroup.ProductGroupId))
      {
        LogHelper.Instance.Log("KioskProductView.AddMDVProduct - MDV product {0} already exists", productGroup.ProductGroupId);
        return null;
      }

      AddMissingProductIds(productGroup.ProductIds);

      var mdvProduct = new MDVProduct(productGroup, _titleProducts, ProfileDataInstance, _store);
      _mdvProducts[mdvProduct.ProductGroupId] = mdvProduct;

      return mdvProduct;
    }

    public Dictionary<long, MDVProduct> MDVProducts
    {
      get { return _mdvProducts; }
    }

    /// <summary>
    /// Title rollups keyed by product group id; each groups the formats of one title.
    /// </summary>
    private Dictionary<long, TitleRollupProduct> _titleRollupProducts = new Dictionary<long, TitleRollupProduct>();

    /// <summary>
    /// Builds a rollup for every title group with a loaded product. When enabled in configuration,
    /// it also builds rollups for the first N groups of the kiosk client's sort order,
    /// force-loading their titles even if none were cached. The sort order is used only when its
    /// type is above zero and it has entries.
    /// </summary>
    private void LoadTitleRollupProducts()
    {
      _titleRollupProducts.Clear();
      List<long> sortOrderProductGroupIds = null;
      if(Configuration.Configuration.Instance.Current.Browse.LoadSortOrderProductGroups 
        && Configuration.Configuration.Instance.Current.Browse.NumberOfSortOrderProductGroupsToLoad > 0)
      {
        var productSortOrder = ServiceLocator.Instance.GetService<IKioskClientService>()?.ProductGroups?.GetSortOrder();
        sortOrderProductGroupIds = productSortOrder != null && productSortOrder.SortOrderType > 0 && productSortOrder.SortOrders != null && productSortOrder.SortOrders.Count > 0
          ? productSortOrder.SortOrders.Select(so => so.ProductGroupId).Take(Configuration.Configuration.Instance.Current.Browse.NumberOfSortOrderProductGroupsToLoad).ToList()
          : null;
      }

      ProfileDataInstance.ProductGroups.Where(pair => pair.Value.ProductGroupTypeId == (int)ProductGroupTypes.Title)
      .ToList()
      .ForEach(pair =>
      {
        //force the hand by grabbing the product Ids for a select number of product groups
        bool loadMissingIds = pair.Value.ProductIds.Any(id => _titleProducts.ContainsKey(id));
        bool forceLoadIds = sortOrderProductGroupIds?.Contains(pair.Value.ProductGroupId) ?? false;

        if (loadMissingIds || forceLoadIds)
        {

          // With force set, AddMissingProductIds can already create a rollup for this group
          // through AddTitleRollupProduct. The assignment below then replaces it with the one
          // built here.
          AddMissingProductIds(pair.Value.ProductIds, forceLoadIds);
          var titleRollupProduct = new TitleRollupProduct(pair.Value, _titleProducts, _mdvProducts, ProfileDataInstance, _store);
          _titleRollupProducts[titleRollupProduct.ProductGroupId] = titleRollupProduct;
        }
      });
    }

    /// <summary>
    /// Uses the first title group containing the product. Returns null when there is none or its
    /// rollup already exists. Missing siblings are loaded first, without force.
    /// </summary>
    private TitleRollupProduct AddTitleRollupProduct(TitleProduct titleProduct)
    {
      ProductGroup productGroup = ProfileDataInstance.ProductGroups.Where(pair => pair.Value.ProductGroupTypeId == (int)ProductGroupTypes.Title && pair.Value.ProductIds.Contains(titleProduct.ProductId))
       .Select(pair => pair.Value).FirstOrDefault();

      if (productGroup == null)
        return null;

      if (_titleRollupProducts.ContainsKey(productGroup.ProductGroupId))
      {
        LogHelper.Instance.Log("KioskProductView.AddTitleRollupProduct - Title Rollup product {0} already exists", productGroup.ProductGroupId);
        return null;
      }

      AddMissingProductIds(productGroup.ProductIds);
      var titleRollupProduct = new TitleRollupProduct(productGroup, _titleProducts, _mdvProducts, ProfileDataInstance, _store);
      _titleRollupProducts[titleRollupProduct.ProductGroupId] = titleRollupProduct;

      return titleRollupProduct;
    }

    public Dictionary<long, TitleRollupProduct> TitleRollupProducts
    {
      get { return _titleRollupProducts; }
    }



    private List<ITitleProduct> _titlesWithNoRollup = new List<ITitleProduct>();

    /// <summary>
    /// Collects title products that are neither a rollup child nor a disc of any MDV. Movies among
    /// them are logged at verbose level.
    /// </summary>
    private void LoadTitlesWithNoRollupOrMDV()
    {
      _titlesWithNoRollup.Clear();

      var oldSkool = (
            from titleRollup in _titleRollupProducts.SelectMany(item => item.Value.KioskProducts, (item, title) => new { item, title })
            where titleRollup.title != null
            select titleRollup.title).ToList();


      var mdv = (
         from mdvProduct in _mdvProducts.SelectMany(item => item.Value.TitleProducts, (item, title) => title)
         select mdvProduct).ToList();

      var titles = (from tp in _titleProducts.Select(item => item.Value).ToList() select tp)
          .Except(oldSkool.Union(mdv))
          .ToList();

      titles.ForEach(item =>
      {
        if (item.IsMovie)
        {
          LogHelper.Instance.Log(string.Format("KioskProductView.LoadTitlesWithNoRollup - Title has no rollup id:{0} name:{1}", item.ProductId, item.ProductName), LogEntryType.InfoVerbose);
        }
        _titlesWithNoRollup.Add(item);
      });
    }

    private List<MDVProduct> _mdvTitlesWithNoRollup = new List<MDVProduct>();

    /// <summary>
    /// Collects MDV products that are not a direct child of any rollup.
    /// </summary>
    private void LoadMDVTitlesWithNoRollup()
    {
      _mdvTitlesWithNoRollup.Clear();

      var oldSkool = (
            from titleRollup in _titleRollupProducts.SelectMany(item => item.Value.KioskProducts, (item, title) => new { item, title })
            where titleRollup.title is MDVProduct
            select (MDVProduct)titleRollup.title).ToList();


      var mdv = (
         from mdvProduct in _mdvProducts.Select(item => item.Value)
         select mdvProduct).ToList();

      var mdvTitles = mdv.Except(oldSkool).ToList();

      mdvTitles.ForEach(item =>
      {
        if (item.IsMovie)
        {
          LogHelper.Instance.Log(string.Format("KioskProductView.LoadMDVTitlesWithNoRollup - MDV Title has no rollup productgroupid:{0} name:{1}", item.ProductGroupId, item.ProductName), LogEntryType.InfoVerbose);
        }
        _mdvTitlesWithNoRollup.Add(item);

      }
      );
    }

    private List<MDVProduct> _mdvWorkaroundTitlesWithNoRollup = new List<MDVProduct>();

    /// <summary>
    /// Copies every workaround MDV without checking rollup membership, because workaround MDVs are
    /// never rollup children.
    /// </summary>
    private void LoadMDVWorkaroundTitlesWithNoRollup()
    {
      _mdvWorkaroundTitlesWithNoRollup.Clear();

      (from mdvProduct in _mdvWorkaroundProducts.Select(item => item.Value).ToList() select mdvProduct).ToList().ForEach(item =>
      {
        if (item.IsMovie)
        {
          LogHelper.Instance.Log(string.Format("KioskProductView.LoadMDVWorkaroundTitlesWithNoRollup - MDV Rollup Title has no rollup productgroupid:{0} name:{1}", item.ProductGroupId, item.ProductName), LogEntryType.InfoVerbose);
        }
        _mdvWorkaroundTitlesWithNoRollup.Add(item);
      });
    }

    private List<ITitleProduct> _gamesProducts = new List<ITitleProduct>();
    /// <summary>
    /// Games come from rollups, then loose MDVs, then loose titles, and only types enabled in
    /// configuration are kept. Game types missing from the enabled map are excluded.
    /// </summary>
    private void LoadGames()
    {
      _gamesProducts.Clear();

      var allowedGameTypes = GetEnabledGameTypes();

      _gamesProducts.AddRange(from titleRollup in _titleRollupProducts.Select(item => item.Value).Where(item => item.IsGame && allowedGameTypes.ContainsKey(item.TitleType) && allowedGameTypes[item.TitleType]) select titleRollup);
      _gamesProducts.AddRange(from mdvTitle in _mdvTitlesWithNoRollup.Where(item => item.IsGame && allowedGameTypes.ContainsKey(item.TitleType) && allowedGameTypes[item.TitleType]) select mdvTitle);
      _gamesProducts.AddRange(from title in _titlesWithNoRollup.Where(item => item.IsGame && allowedGameTypes.ContainsKey(item.TitleType) && allowedGameTypes[item.TitleType]) select title);
    }

    /// <summary>
    /// Reads one flag per console type from configuration.
    /// </summary>
    private Dictionary<TitleType, bool> GetEnabledGameTypes()
    {
      var config = ServiceLocator.Instance.GetService<IConfigurationService>();

      var allowedGameTypes = new Dictionary<TitleType, bool>
            {
                {TitleType.Xbox360, GetGameConfig(config, "GameEnableXbox360")},
                {TitleType.XboxOne, GetGameConfig(config, "GameEnableXboxOne") },
                {TitleType.PS3, GetGameConfig(config, "GameEnablePS3")},
                {TitleType.PS4, GetGameConfig(config, "GameEnablePS4") },
                {TitleType.Wii, GetGameConfig(config, "GameEnableWii")},
                {TitleType.WiiU, GetGameConfig(config, "GameEnableWiiU")},
                {TitleType.Nintendo_Switch, GetGameConfig(config,"GameEnableNintendoSwitch")},
            };
      return allowedGameTypes;
    }

    /// <summary>
    /// Returns false when the configuration service is missing or the setting is absent.
    /// </summary>
    private bool GetGameConfig(IConfigurationService configService, string settingName)
    {
      bool enableGames = false;
      if (configService != null)
      {
        if (!configService.TryGetValue("system", "Games", settingName, out enableGames))
        {
          enableGames = false;
        }
      }
      return enableGames;
    }

    private List<ITitleProduct> _movieProducts = new List<ITitleProduct>();

    /// <summary>
    /// The order of rollups first, then loose MDVs, then loose titles is the base order that
    /// GetProduct searches and that OrderList starts from.
    /// </summary>
    private void LoadMovies()
    {
      _movieProducts.Clear();

      _movieProducts.AddRange(from titleRollup in _titleRollupProducts.Select(item => item.Value).Where(item => item.IsMovie) select titleRollup);
      _movieProducts.AddRange(from mdvTitle in _mdvTitlesWithNoRollup.Where(item => item.IsMovie) select mdvTitle);
      _movieProducts.AddRange(from title in _titlesWithNoRollup.Where(item => item.IsMovie) select title);

    }


    /// <summary>
    /// Maps every movie product to its product group id and sends the list to the kiosk client
    /// service. Failures are logged and swallowed so they do not abort LoadView.
    /// </summary>
    private void LoadMoreLikeThis()
    {
      try
      {
        LogHelper.Instance.Log("Sending productGroupIds to KCS for morelikethis.");
        var dataService = ServiceLocator.Instance.GetService<IDataService>();
        var clientService = ServiceLocator.Instance.GetService<IKioskClientService>();

        List<long> movieProductGroupIds = _movieProducts.Select(x => dataService.GetProductGroupId(x)).ToList();
        clientService.ProductGroups.RefreshAllMLTData(movieProductGroupIds);
      }
      catch (Exception ex)
      {
        LogHelper.Instance.LogException("KioskProductView.LoadMoreLikeThis - an unhandled exception occurred", ex);
      }
    }

    /// <summary>
    /// Replaces both cached subscription lists with the service's latest plans; either can end up
    /// null.
    /// </summary>
    private void LoadSubscriptionProducts()
    {
      LogHelper.Instance.Log("Loading subscription products.");
      var subscriptionPlans = ServiceLocator.Instance.GetService<IKioskClientService>()?.Subscriptions?.GetSubscriptionPlans();
      _subscriptionProducts = subscriptionPlans?.SubscriptionProducts;
      _braritoPlusPromoCampaigns = subscriptionPlans?.BraritoPlusPromoCampaigns;
    }

    /// <summary>
    /// Result of a barcode reservation. Status is null on success and set to Unvendable or
    /// OutOfStock when nothing was assigned.
    /// </summary>
    public class BarcodeForProductResult : IBarcodeForProductResult
    {
      public long ProductId { get; set; }

      public string Barcode { get; set; }

      public bool BarcodeAssigned { get; set; }

      public LineItemStatus? Status { get; set; }

      public RentalShoppingCartItemAction Action { get; set; }
    }

    /// <summary>
    /// A candidate barcode and its rental count, used to choose the least- or most-rented copy.
    /// </summary>
    private class BarcodeAndTotalRents
    {
      public string Barcode { get; set; }
      public int RentalCount { get; set; }
    }
  }
}
