/*
 * Turns customer-offer data into title families, title types and display strings.
 * GetTitleFamilyFromOffer decides a family, which the string helpers map to localized resource
 * text. The type helpers build and test lists of TitleType values taken from the enum or from raw
 * format ids. KioskHas4kDiscs separately asks the data service whether any in-stock 4K UHD movie
 * has ever been stocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.Controllers
{
  public static class CustomerOfferFunctions
  {
    public static string GetSingularTitleFamilyStringFromOffer(CustomerOffer customerOffer)
    {
      return GetSingularTitleFamilyString(GetTitleFamilyFromOffer(customerOffer));
    }

    /// <summary>
    /// Movie and Game map to their own resources; null or any other family falls back to the disc
    /// string.
    /// </summary>
    public static string GetSingularTitleFamilyString(TitleFamily? family)
    {
      if (family.HasValue)
      {
        switch (family.Value)
        {
          case TitleFamily.Movie:
            return Resources.Movie;
          case TitleFamily.Game:
            return Resources.game;
        }
      }
      return Resources.disc;
    }

    public static string GetPluralTitleFamilyStringFromOffer(CustomerOffer customerOffer)
    {
      return GetPluralTitleFamilyString(GetTitleFamilyFromOffer(customerOffer));
    }

    /// <summary>
    /// Falls back to the same disc resource as the singular form.
    /// </summary>
    public static string GetPluralTitleFamilyString(TitleFamily? family)
    {
      if (family.HasValue)
      {
        switch (family.Value)
        {
          case TitleFamily.Movie:
            return Resources.Movies;
          case TitleFamily.Game:
            return Resources.Games;
        }
      }
      return Resources.disc;
    }

    /// <summary>
    /// Tries three sources in order: the offer's own family, then the family of the first format id
    /// cast to TitleType, then the applicable products if they share exactly one family. Products
    /// Movie, Movie give Movie; Movie, Game give null. A null offer throws.
    /// </summary>
    public static TitleFamily? GetTitleFamilyFromOffer(CustomerOffer customerOffer)
    {
      TitleFamily? titleFamily = customerOffer.TitleFamily;
      if (!titleFamily.HasValue)
      {
        if (customerOffer.FormatIds != null && customerOffer.FormatIds.Count > 0)
          titleFamily = ((TitleType) customerOffer.FormatIds[0]).GetTitleFamily();
        if (!titleFamily.HasValue && customerOffer.ApplicableProducts != null && customerOffer.ApplicableProducts.Count > 0)
        {
          IEnumerable<TitleFamily> source = customerOffer.ApplicableProducts.Select<ITitleProduct, TitleFamily>((p => p.TitleFamily)).Distinct<TitleFamily>();
          if (source.Count<TitleFamily>() == 1)
            titleFamily = source.First<TitleFamily>();
        }
      }
      return titleFamily;
    }

    /// <summary>
    /// Null gives an empty list, and ids are cast without checking that they name a defined
    /// TitleType.
    /// </summary>
    public static List<TitleType> GetTitleTypesFromFormatIds(List<int> formatIds)
    {
      List<TitleType> titleTypeList = new List<TitleType>();
      if (formatIds != null)
      {
        foreach (int formatId in formatIds)
          titleTypeList.Add((TitleType) formatId);
      }
      return titleTypeList;
    }

    public static List<TitleType> GetIncludedTitleTypes(List<TitleType> excludedTypes)
    {
      List<TitleType> titleTypeList = new List<TitleType>();
      // Keeps every defined TitleType, in enum order, except Unknown, Merchandise and any value
      // listed in excludedTypes.
      foreach (TitleType enumValue in System.Enum.GetValues(typeof (TitleType)))
      {
        switch (enumValue)
        {
          case TitleType.Unknown:
          case TitleType.Merchandise:
            continue;
          default:
            if (!excludedTypes.Contains(enumValue))
            {
              titleTypeList.Add(enumValue);
              continue;
            }
            continue;
        }
      }
      return titleTypeList;
    }

    /// <summary>
    /// With includeFormats true, the result is true only when every game type is in formats; with
    /// false, only when no game type is in formats. An empty formats list therefore gives false and
    /// true respectively, as long as at least one game type exists.
    /// </summary>
    public static bool AreAllGameTypesIncluded(List<TitleType> formats, bool includeFormats)
    {
      bool flag1 = false;
      List<TitleType> gameTitleTypes = GetGameTitleTypes();
      if (includeFormats)
      {
        flag1 = gameTitleTypes.Any((Func<TitleType, bool>) (f => !formats.Contains(f)));
      }
      else
      {
        bool flag2 = gameTitleTypes.Any((Func<TitleType, bool>) (f => formats.Contains(f)));
        flag1 = flag2;
      }
      return !flag1;
    }

    private static List<TitleType> GetGameTitleTypes()
    {
      List<TitleType> titleTypeList = new List<TitleType>();
      // Keeps enum values whose family is Game; values with no family are skipped.
      foreach (TitleType enumValue in System.Enum.GetValues(typeof (TitleType)))
      {
        TitleFamily? titleFamily = enumValue.GetTitleFamily();
        TitleFamily titleFamily1 = TitleFamily.Game;
        if (((int) titleFamily.GetValueOrDefault() == (int) titleFamily1 ? (titleFamily.HasValue ? 1 : 0) : 0) != 0)
          titleTypeList.Add(enumValue);
      }
      return titleTypeList;
    }

    /// <summary>
    /// Queries in-stock 4K UHD movie products and reports whether any of them has ever been in stock.
    /// </summary>
    public static bool KioskHas4kDiscs()
    {
      List<IKioskProduct> products;
      ServiceLocator.Instance.GetService<Brarito.Rental.Model.DataService.IDataService>().GetProducts(BrowseViewFilter.InStock, TitleFamily.Movie, TitleType.FourKUhd, BrowseSort.Sequence, new long?(), new long?(), (List<long>) null, (List<long>) null, false, new Decimal?(), new Decimal?(), out products, (string) null, (List<TitleType>) null, false);
      // Casts each product to ITitleProduct to read HasBeenInStock; an empty product list gives
      // false.
      return products.Any((t => ((ITitleProduct) t).HasBeenInStock));
    }
  }
}
