namespace Brarito.Rental.Model.Browse
{
	/// <summary>
	/// An item shown in a browse grid; Data holds the product or collection it shows.
	/// </summary>
	public interface IBrowseItemModel
	{
		string Name { get; set; }
		object Data { get; set; }
		bool IsBorderItem { get; set; }
		bool CanAdd { get; set; }
	}

	public delegate void BrowseItemModelEvent(IBrowseItemModel browseItemModel, object parameter);
}
