/*
 * Disc format of a promotion's get side; Any is the zero value.
 */
namespace Brarito.Rental.Model
{
	public enum PromotionGetFormat
	{
		Any,
		BluRay,
		Dvd,
		FourKUhd,
		Game
	}
}
