/*
 * One saved set of browse values: view kind, filter mode, title family, genre, rating, sort, page,
 * alpha group, selected sort, and the item and product lists shown; IBrowseState's
 * PopBrowseStateSet returns this type.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Model.Session
{
	public interface IBrowseStateSet
	{
		bool IsNonBrowseView { get; set; }
		BrowseViewFilter BrowseMode { get; set; }
		TitleFamily TitleFamily { get; set; }
		Genres? Genre { get; set; }
		Ratings? Rating { get; set; }
		BrowseSort? Sort { get; set; }
		int PageNumber { get; set; }
		TitleType TitleType { get; set; }
		string SelectedAlphaGroupName { get; set; }
		BrowseSelectedSort BrowseSelectedSort { get; set; }
		List<IBrowseItemModel> BrowseItemModels { get; set; }
		List<IKioskProduct> BrowseProductsShown { get; set; }
		List<IBrowseItemModel> TTSBrowseItemModelsShown { get; set; }
	}
}
