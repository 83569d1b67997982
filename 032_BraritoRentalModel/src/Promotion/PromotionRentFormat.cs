namespace Brarito.Rental.Model.Promotion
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
