namespace Brarito.Rental.Model.Promotion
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
