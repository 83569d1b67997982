using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.Model.Marketing
{
	/// <summary>
	/// One ad of a serialized campaign: the image shown at a location.
	/// </summary>
	public class Ad
	{
		public AdLocation Location { get; set; }
		public string ImageName { get; set; }
		public int? MinimumDisplay { get; set; }
	}
}
