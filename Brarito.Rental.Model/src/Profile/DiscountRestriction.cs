namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// Whether discounts may apply to a title.
	/// </summary>
	public enum DiscountRestriction
	{
		None
	}
}
