using System.Windows.Media.Imaging;

namespace Brarito.Rental.Model.Ads
{
	public interface IAd
	{
		BitmapImage Image { get; }
		/// <summary>
		/// Shortest display time; null when the ad sets none.
		/// </summary>
		int? MinimumDisplay { get; }
	}
}
