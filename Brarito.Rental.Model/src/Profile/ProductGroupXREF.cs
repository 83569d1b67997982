namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// Links a product to the product group it belongs to.
	/// </summary>
	public class ProductGroupXREF : ILuaKeyValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public long ProductId { get; set; }
		public long ProductGroupId { get; set; }
	}
}
