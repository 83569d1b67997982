/*
 * Disc format of a promotion's rent side, with the same members as PromotionGetFormat.
 */
namespace Brarito.Rental.Model
{
	public enum PromotionRentFormat
	{
		Any,
		BluRay,
		Dvd,
		FourKUhd,
		Game
	}
}
