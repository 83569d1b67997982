/*
 * Names the kinds of discount the cart code can apply, including cart-level.
 */
namespace Brarito.Rental.Model.ShoppingCart
{
	public enum DiscountType
	{
		DiscountPrice,
		EmployeeOneNight,
		FixedDollarValue,
		ShoppingCartLevel
	}
}
