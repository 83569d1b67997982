using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Browse
{
	/// <summary>
	/// Filters browse by a genre; a null FilterValue stands for all genres.
	/// </summary>
	public class BrowseGenreMenuButton : BrowseMenuButton
	{
		public Genres? FilterValue { get; set; }
		public bool IsDeselectable { get; set; }
	}
}
