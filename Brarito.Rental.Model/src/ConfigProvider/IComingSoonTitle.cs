using System.Windows.Media.Imaging;

namespace Brarito.Rental.Model.ConfigProvider
{
	/// <summary>
	/// A title shown on the coming soon view: its name, release date text and box art.
	/// </summary>
	public interface IComingSoonTitle
	{
		string TitleName { get; set; }
		string ReleaseDate { get; set; }
		BitmapImage Image { get; set; }
	}

	public class ComingSoonTitle : IComingSoonTitle
	{
		public string TitleName { get; set; }
		public string ReleaseDate { get; set; }
		public BitmapImage Image { get; set; }
	}
}
