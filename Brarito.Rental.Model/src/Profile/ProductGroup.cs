using System.Collections.Generic;

namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// A group of products, such as the formats of one title (type 1).
	/// </summary>
	public class ProductGroup : ILuaKeyValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public long ProductGroupId { get; set; }
		public string ProductGroupName { get; set; }
		public int ProductGroupTypeId { get; set; }

		/// <summary>
		/// The group's place in the browse order the kiosk loads (0 first).
		/// </summary>
		public int SortOrderPosition { get; set; }
		public List<long> ProductIds { get; set; }
	}
}
