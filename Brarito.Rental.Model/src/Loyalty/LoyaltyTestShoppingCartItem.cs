namespace Brarito.Rental.Model.Loyalty
{
	/// <summary>
	/// A cart item as the engine API reports it for loyalty tests.
	/// </summary>
	public class LoyaltyTestShoppingCartItem
	{
		public long ProductId { get; set; }
		public string Name { get; set; }
		public bool HasPromo { get; set; }
		public bool IsBraritoIsBraritoPlusFreeOneNightRental { get; set; }
	}
}
