/*
 * Every table is a dictionary keyed by a long. Genres, ProductRatings and ProfileVersion have no
 * setters, so implementations fill them internally.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// The profile data of the kiosk: catalogue, product groups, stores and lookup tables, each
	/// keyed by id.
	/// </summary>
	public interface IProfileDataInstance
	{
		string ImagesPath { get; set; }
		Dictionary<long, Market> Markets { get; set; }
		Dictionary<long, Title> Titles { get; set; }
		Dictionary<long, ProductFamily> ProductFamilies { get; set; }
		Dictionary<long, ProductGroup> ProductGroups { get; set; }
		/// <summary>
		/// Three cross-reference tables of the same ProductGroupXREF type, linking products to
		/// title rollup, multi-disc and multi-disc workaround groups.
		/// </summary>
		Dictionary<long, ProductGroupXREF> TitleRollupXREF { get; set; }
		Dictionary<long, ProductGroupXREF> MultiDiscXREF { get; set; }
		Dictionary<long, ProductGroupXREF> MultiDiscWorkaroundXREF { get; set; }
		Dictionary<long, ProductType> ProductTypes { get; set; }
		Dictionary<long, Store> Stores { get; set; }
		Dictionary<long, SubPlatform> SubPlatforms { get; set; }
		Dictionary<long, Genre> Genres { get; }
		Dictionary<long, ProductRating> ProductRatings { get; }
		List<ProfileVersion> ProfileVersion { get; }
		/// <summary>
		/// The origin machine and generation time of the loaded data.
		/// </summary>
		ProfileDataVersion ProfileDataVersion { get; set; }
	}
}
