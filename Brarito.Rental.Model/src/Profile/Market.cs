/*
 * Market by id and name; Store refers to it by MarketId.
 */
namespace Brarito.Rental.Model.Profile
{
	public class Market : ILuaKeyValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public long MarketId { get; set; }
		public string MarketName { get; set; }
	}
}
