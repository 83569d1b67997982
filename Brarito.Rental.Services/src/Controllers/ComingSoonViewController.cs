/*
 * Picks up to three upcoming movie titles suited to the current rental cart and shows them on the
 * coming-soon screen. HasComingSoonTitles runs the search and stores its result in a static cache,
 * and ConfigureComingSoonView later adds the cached titles to the view, so the search must run
 * first for any title to appear. The search takes coming-soon products from the data service and
 * chooses a Blu-ray or DVD variant for each. It keeps only those that pass the rating and format
 * rules, sorts them, and turns the first three into display items with cached images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.ConfigProvider;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
  public class ComingSoonViewController : BaseViewController
  {
    /// <summary>
    /// Shared between calls and replaced by every search, even with an empty list when there is no
    /// cart or no product list.
    /// </summary>
    static List<IComingSoonTitle> _cachedComingSoonTitles = new List<IComingSoonTitle>();
    public static void ConfigureComingSoonView()
    {
      // If the vend job has already completed, the screen is left straight away and nothing on it
      // is set.
      if(OrchestrationService.InvokeIsVendJobCompletedCallback())
      {
        OrchestrationService.ViewGoBack("Coming Soon View: Vend job finished.", false);
        return;
      }

      if (GetViewUserControl() is ComingSoonViewUserControl view)
      {
        // Text in Spanish (Mexico) gets different font styles, which are set before the text is
        // assigned.
        if (BundleFunctions.GetCulture() == "es-MX")
        {
          view.ComingSoonTextStyle = "font_target_larger";
          view.RentalsAreOnTheirWayStyle = "font_target_large_overlays";
        }

        // Set the text
        string comingSoonText = Resources.coming_soon_coming_soon;
        string rentalsAreOnTheirWayText = Resources.rentals_coming_soon;
        view.ComingSoonText = comingSoonText;
        view.RentalsAreOnTheirWayText = rentalsAreOnTheirWayText;

        foreach (var comingSoonTitle in _cachedComingSoonTitles)
        {
          view.AddComingSoonTitle(comingSoonTitle);
        }
      }
    }


    
    public static bool HasComingSoonTitles()
    {
      List<IComingSoonTitle> comingSoonTitles = FindComingSoonTitles();

      return comingSoonTitles != null && comingSoonTitles.Count > 0;
    }

    private static List<IComingSoonTitle> FindComingSoonTitles()
    {
      int maxComingSoonMovies = 3;
      var comingSoonTitles = new List<IComingSoonTitle>();

      var dataSvc = ServiceLocator.Instance.GetService<IDataService>();
      List<IKioskProduct> comingSoonProducts = null;
      dataSvc?.GetProducts(BrowseViewFilter.ComingSoon, TitleFamily.All, TitleType.Movie, BrowseSort.ByMerchandiseDate, null, null, null, null, false, null, null, out comingSoonProducts);

      var rentalCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
      var rentalCart = rentalCartService?.CurrentRentalShoppingCart;
      if(rentalCart != null && comingSoonProducts != null)
      {
        //setup values needed to filter coming soon
        var highestRating = (Ratings)(rentalCart.TitleItems.Any() ? (long)rentalCart.TitleItems.Max(x => x.Rating.GetMPAARatingEquivalent()) : 999);
        // Blu-ray suggestions are allowed only when the cart already holds at least one Blu-ray
        // title.
        var includeBluray = rentalCart.TitleItems.Any(x => x.TitleType == TitleType.BluRay);

        //filter through the found coming soon products and build a list we can work with
        List<ITitleProduct> upcomingTitleProducts = GetComingSoonByTypeAndRating(comingSoonProducts, highestRating, includeBluray);

        LogHelper.Instance.Log($"FindComingSoonTitles.  Cart Title Item count: {rentalCart.TitleItems.Count}, Highest Rating: {highestRating}");

        System.Text.StringBuilder titlesBuilder = new System.Text.StringBuilder($"Available coming soon titles: {upcomingTitleProducts.Count};  Selected coming soon titles: ");
        // The log lists only the selected titles; a rating that fails to parse is logged as the
        // enum's default value.
        var takenComingSoonTile = upcomingTitleProducts.Take(maxComingSoonMovies).ToList();
        takenComingSoonTile.ForEach(x => {
          _ = Enum.TryParse(Convert.ToString(x.RatingId), out Ratings titleRating);
          titlesBuilder.Append($"ProductId: {x.ProductId}, Rating: {titleRating}, TitleType: {x.TitleType}, Name: {x.LongName};  ");
        });

        LogHelper.Instance.Log(titlesBuilder.ToString());

        //build titles to display on view
        if (upcomingTitleProducts.Count > 0)
        {
          // Only the first three titles after sorting are turned into display items.
          comingSoonTitles = CreateComingSoonTitles(takenComingSoonTile);
        }
      }

      //save the titles for later use (by the ConfigureView)
      _cachedComingSoonTitles = comingSoonTitles;

      return comingSoonTitles;
    }

    private static List<IComingSoonTitle> CreateComingSoonTitles(List<ITitleProduct> products)
    {
      var comingSoonTitles = new List<IComingSoonTitle>();
      if (products != null)
      {
        foreach (var product in products)
        {
          // Images must be registered in the DataService
          string imagePath = product.ImageFile;
          string resourceName = null;
          // The image path is registered with the data service before use; if the path is empty or
          // registration fails, the title is still shown, only without an image.
          if (!string.IsNullOrEmpty(imagePath) && OrchestrationService.DataServiceRegisterImage(imagePath, imagePath))
          {
            resourceName = $"cache:{imagePath}";
          }

          BitmapImage image = null;
          if (!string.IsNullOrEmpty(resourceName) && resourceName.StartsWith("cache:"))
          {
            // Stripping the six-character "cache:" prefix gives the bitmap cache key, which must
            // itself be registered before the bitmap can be read.
            string filename = resourceName.Substring(6);
            if (OrchestrationService.DataServiceRegisterBitmapImage(filename, filename))
            {
              image = ServiceLocator.Instance.GetService<IBitmapCacheService>()?.GetBitmapImage(filename);
            }
          }

          // ToShortDateString formats with the current culture, so the release date shown follows
          // the UI culture.
          var comingSoonTitle = new ComingSoonTitle
          {
            TitleName = product.LongName,
            ReleaseDate = product.MerchandiseDate.ToShortDateString(),
            Image = image
          };

          comingSoonTitles.Add(comingSoonTitle);
        }
      }

      return comingSoonTitles;
    }

    private static List<ITitleProduct> GetComingSoonByTypeAndRating(List<IKioskProduct> comingSoonProducts, Ratings highestRating, bool includeBluray)
    {
      var products = new List<ITitleProduct>();
      if (comingSoonProducts != null)
      {
        foreach (var kp in comingSoonProducts)
        {
          // Products that are neither title products nor rollups become null here and are dropped
          // by the validity check.
          var product = kp as ITitleProduct;
          if (kp is ITitleRollupProduct titleRollupProduct)
          {
            bool isValidTitleProduct = false;
            if (includeBluray)
            {
              // For a rollup, the Blu-ray variant is tried first when Blu-ray is allowed; if it is
              // missing or fails the rules, the DVD variant is taken instead. For example, with a
              // Blu-ray in the cart and a rollup whose Blu-ray variant fails, the DVD variant is
              // what gets checked below.
              product = titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.BluRay);
              isValidTitleProduct = IsValidComingSoonTitle(product, includeBluray, highestRating);
            }

            if(!isValidTitleProduct)
            {
              product = titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.Dvd);
            }
          }

          if (IsValidComingSoonTitle(product, includeBluray, highestRating))
          {
            products.Add(product);
          }
        }

        // This order decides which three titles are kept, since the caller takes them from the
        // front of the list.
        products.Sort((a, b) =>
        {
          var comparisonResult = a.TitleType.CompareTo(b.TitleType) * -1; //multiply by -1 so that Bluray (largest value) comes first
          if (comparisonResult == 0)
          {
            comparisonResult = a.MerchandiseDate.CompareTo(b.MerchandiseDate); //earliest dates first
          }
          return comparisonResult;
        });
      }

      return products;
    }

    private static bool IsValidComingSoonTitle(ITitleProduct titleProduct, bool includeBluray, Ratings highestRating)
    {
      bool isValid = false;
      // A title qualifies only if it is a new release, is a DVD or an allowed Blu-ray, lists genre
      // id 1020, is disc 1, and has a rating that parses to a known MPAA equivalent no higher than
      // the ceiling.
      if(titleProduct != null &&
        titleProduct.TitleFamily == TitleFamily.NewRelease &&
        (((titleProduct.TitleType == TitleType.BluRay && includeBluray) || titleProduct.TitleType == TitleType.Dvd) && titleProduct.Genres.Contains(1020)) &&
        titleProduct.DiscNumber == 1 &&
        titleProduct.RatingId.HasValue && Enum.TryParse(Convert.ToString(titleProduct.RatingId), out Ratings titleRating) &&
        titleRating.GetMPAARatingEquivalent() != Ratings.Unknown &&
        titleRating.GetMPAARatingEquivalent() <= highestRating)
      {
        isValid = true;
      }

      return isValid;
    }
  }
}
