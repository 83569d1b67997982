/*
 * A campaign's title id list with an Include flag and HasTitles.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model
{
	public interface ICampaignTitles
	{
		bool Include { get; set; }
		List<long> Titles { get; set; }
		bool HasTitles { get; }
	}
}
