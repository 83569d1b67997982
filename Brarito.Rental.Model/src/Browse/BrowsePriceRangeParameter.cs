namespace Brarito.Rental.Model.Browse
{
	/// <summary>
	/// A price band to browse by; an unset bound leaves that side open.
	/// </summary>
	public class BrowsePriceRangeParameter
	{
		public decimal? PriceRangeLow { get; set; }
		public decimal? PriceRangeHigh { get; set; }
		public string analtyicsString { get; set; }
		public string buttonText { get; set; }
	}
}
