namespace Brarito.Rental.Model.Browse
{
	/// <summary>
	/// A button of the browse view's top menu. X is used only when FixedPosition is set.
	/// </summary>
	public class BrowseMenuButton
	{
		public string Text { get; set; }
		public bool IsSelected { get; set; }
		public bool IsButtonEnabled { get; set; }
		public int Width { get; set; }
		public int X { get; set; }
		public bool FixedPosition { get; set; }
	}
}
