/*
 * A service fee's default and actual amounts, tax rate and read-only tax amount.
 */
namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IServiceFee
	{
		decimal DefaultAmount { get; set; }
		decimal ActualAmount { get; set; }
		decimal TaxRate { get; set; }
		decimal TaxAmount { get; }
	}
}
