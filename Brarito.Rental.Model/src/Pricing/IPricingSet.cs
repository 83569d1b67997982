using System.Collections.Generic;

namespace Brarito.Rental.Model.Pricing
{
	public interface IPricingSet
	{
		string PriceSetId { get; set; }
		List<IPricingRecord> PriceRecords { get; set; }
		/// <summary>
		/// True when both sets hold the same id and equal records in the same order.
		/// </summary>
		bool IsEqual(IPricingSet other);
	}
}
