namespace Brarito.Rental.Model.Browse
{
	/// <summary>
	/// A filter or sort button of the browse view; Parameter holds what the button filters by.
	/// </summary>
	public class BrowseFilter
	{
		public BrowseFilterType ButtonType { get; set; }
		public string Name { get; set; }
		public string Text { get; set; }
		public object Parameter { get; set; }
		public int Height { get; set; }
		public int Width { get; set; }
		public bool IsSelected { get; set; }
		public bool IsDeselectable { get; set; }
		public bool IsVisible { get; set; }
		public bool IsButtonEnabled { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
