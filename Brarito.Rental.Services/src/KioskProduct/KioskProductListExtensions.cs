using System.Collections.Generic;
using System.Linq;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Services.KioskProduct
{
    public static class KioskProductListExtensions
    {
        /// <summary>
        /// The title products of the list, in its order.
        /// </summary>
        public static List<ITitleProduct> ToTitleProducts(this List<IKioskProduct> products)
        {
            return products.OfType<ITitleProduct>().ToList();
        }

        public static List<IKioskProduct> ToKioskProducts(this List<ITitleProduct> products)
        {
            return products.Cast<IKioskProduct>().ToList();
        }

        /// <summary>
        /// The titles an in-cart offer allows: of its family (All keeps every family) and format (Cart
        /// keeps every format), then of the include list when it has entries, else not of the exclude
        /// list, as the browse view's in-cart filter.
        /// </summary>
        public static List<ITitleProduct> InCartTitleProductFilters(this List<ITitleProduct> products, TitleFamily titleFamily, TitleType titleType, List<long> include, List<long> exclude)
        {
            IEnumerable<ITitleProduct> result = products.Where(p => (titleFamily == TitleFamily.All || p.TitleFamily == titleFamily) && (titleType == TitleType.Cart || p.TitleType == titleType));
            if (include != null && include.Count > 0)
                result = result.Where(p => p.HasTitle(include));
            else if (exclude != null && exclude.Count > 0)
                result = result.Where(p => !p.HasTitle(exclude));
            return result.ToList();
        }

        /// <summary>
        /// The browse order: by name, by release or merchandise date (newest first, or oldest for the "old" sorts),
        /// by box office (the popularity sorts), by the loaded sort order position, or by price; the other sorts
        /// keep the list's order.
        /// </summary>
        public static List<ITitleProduct> OrderList(this List<ITitleProduct> products, BrowseSort browseSort, BrowseViewFilter browseFilter, List<Title> movieTitles)
        {
            switch (browseSort)
            {
                case BrowseSort.ADA:
                case BrowseSort.Alphabetical:
                case BrowseSort.Name:
                case BrowseSort.TitleAlphaAscending:
                case BrowseSort.TitleAscending:
                    return products.OrderBy(p => p.SortName).ToList();
                case BrowseSort.NewArrivals:
                case BrowseSort.ReleaseDate:
                case BrowseSort.ReleaseDateDescending:
                    return products.OrderByDescending(p => p.SortDate).ThenBy(p => p.SortName).ToList();
                case BrowseSort.OldArrivals:
                case BrowseSort.OldestRelease:
                    return products.OrderBy(p => p.SortDate).ThenBy(p => p.SortName).ToList();
                case BrowseSort.ByMerchandiseDate:
                    return products.OrderByDescending(p => p.SortMerchandise).ThenBy(p => p.SortName).ToList();
                case BrowseSort.Popular:
                case BrowseSort.Popularity:
                case BrowseSort.RecentRentalsOverTimeFrame:
                case BrowseSort.Top20:
                case BrowseSort.Trending:
                    return products.OrderByDescending(p => p.SortBoxOfficeGross).ThenBy(p => p.SortName).ToList();
                case BrowseSort.BrowseOffering:
                case BrowseSort.Sequence:
                    return products.OrderBy(p => p.SortOrderPosition).ThenBy(p => p.SortName).ToList();
                case BrowseSort.MovieGameOrVGPrice:
                case BrowseSort.Price:
                    return products.OrderBy(p => p.PurchasePrice).ThenBy(p => p.SortName).ToList();
                default:
                    return products.ToList();
            }
        }
    }
}
