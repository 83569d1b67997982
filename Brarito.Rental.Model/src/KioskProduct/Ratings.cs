namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// Rating ids of the catalogue. G to R are ordered, so a lower value is a milder rating.
	/// </summary>
	public enum Ratings
	{
		None = 0,
		G = 1,
		PG = 2,
		PG13 = 3,
		R = 4,
		NR = 5,
		NotRated = 6,
		Unknown = 99
	}
}
