/*
 * Product family by id and name; ProductType refers to it by ProductFamilyId.
 */
namespace Brarito.Rental.Model.Profile
{
	public class ProductFamily : ILuaKeyValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public long ProductFamilyId { get; set; }
		public string ProductFamilyName { get; set; }
	}
}
