using Brarito.Rental.Model.Browse;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// An item shown in a browse grid; Data holds the product or collection it shows.
    /// </summary>
    public class BrowseItemModel : IBrowseItemModel
    {
        public string Name { get; set; }
        public object Data { get; set; }
        public bool IsBorderItem { get; set; }
        public bool CanAdd { get; set; }
    }
}
