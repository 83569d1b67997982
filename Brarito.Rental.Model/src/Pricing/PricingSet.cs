/*
 * Price set whose record list starts empty, not null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Model.Pricing
{
	public class PricingSet : IPricingSet
	{
		public string PriceSetId { get; set; }
		public List<IPricingRecord> PriceRecords { get; set; } = new List<IPricingRecord>();

		public bool IsEqual(IPricingSet other)
		{
			if (other == null || PriceSetId != other.PriceSetId)
				return false;
			// Two null record lists count as equal; one null list and one non-null list do not.
			if (PriceRecords == null || other.PriceRecords == null)
				return PriceRecords == other.PriceRecords;
			// SequenceEqual uses PricingRecord.Equals, so order and every field of each record
			// matter.
			return PriceRecords.SequenceEqual(other.PriceRecords);
		}
	}
}
