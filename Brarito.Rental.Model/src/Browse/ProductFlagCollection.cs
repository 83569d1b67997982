using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Model.Browse
{
    /// <summary>
    /// A flag a product's tile can carry: the style it is drawn with and the resource of its text.
    /// </summary>
    public class ProductFlag
    {
        public ProductFlags Flag { get; set; }
        public string FlagStyleName { get; set; }
        public string TextKeyName { get; set; }
    }

    /// <summary>
    /// Every product flag, its style named "&lt;Flag&gt;FlagStyle" and its text the resource "product_flag_&lt;flag&gt;"
    /// ("TrendingNow": "TrendingNowFlagStyle", "product_flag_trending_now").
    /// </summary>
    public class ProductFlagCollection : List<ProductFlag>
    {
        public static ProductFlagCollection Instance { get; } = new ProductFlagCollection();

        private ProductFlagCollection()
        {
            AddRange(Enum.GetValues(typeof(ProductFlags)).Cast<ProductFlags>().Select(flag => new ProductFlag
            {
                Flag = flag,
                FlagStyleName = flag + "FlagStyle",
                TextKeyName = "product_flag_" + Regex.Replace(flag.ToString(), "(?<=[a-z])(?=[A-Z])", "_").ToLower()
            }));
        }
    }
}

namespace Brarito.Rental.Model.Browse
{
    using Brarito.Rental.Model.Profile;

    /// <summary>
    /// The banners a product's tile can show (blu-ray, coming soon, in store, ...), each styled "&lt;Type&gt;BannerBrush"
    /// with its text the resource "banner_&lt;type&gt;".
    /// </summary>
    public class BannerCollection : List<Banner>
    {
        public static BannerCollection Instance { get; } = new BannerCollection();

        private BannerCollection()
        {
            AddRange(Enum.GetValues(typeof(BannerType)).Cast<BannerType>().Select(type => new Banner
            {
                BannerType = type,
                BannerName = type.ToString(),
                BannerStyleName = type + "BannerBrush",
                TextResourceName = "banner_" + Regex.Replace(type.ToString(), "(?<=[a-z])(?=[A-Z])", "_").ToLower()
            }));
        }
    }
}

namespace Brarito.Rental.Model.Browse
{
    using Brarito.Rental.Model.KioskProduct;

    public static class BrowseSelectedSortExtensions
    {
        /// <summary>
        /// The product order of the sort the customer chose: by name, newest or oldest release, popularity, price
        /// or the loaded sort order; the others keep the default order.
        /// </summary>
        public static BrowseSort ConvertToBrowseSort(this BrowseSelectedSort selectedSort, BrowseViewFilter browseFilter)
        {
            string name = selectedSort.ToString();
            if (name.StartsWith("TitleName") || name.StartsWith("Alpha") || name.StartsWith("AToZ") || name.StartsWith("AtoZ") || selectedSort == BrowseSelectedSort.Title)
                return BrowseSort.Alphabetical;
            if (selectedSort == BrowseSelectedSort.OldestRelease)
                return BrowseSort.OldestRelease;
            if (name.StartsWith("New"))
                return BrowseSort.ReleaseDate;
            if (name.StartsWith("Top") || name.Contains("Rank") || selectedSort == BrowseSelectedSort.MostPopular)
                return BrowseSort.Popularity;
            if (name.Contains("Price"))
                return BrowseSort.Price;
            if (selectedSort == BrowseSelectedSort.SortOrder)
                return BrowseSort.Sequence;
            return BrowseSort.Default;
        }
    }
}
