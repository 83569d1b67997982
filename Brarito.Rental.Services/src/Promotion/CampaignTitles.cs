/*
 * Campaign title filter made of a list of title ids and an Include flag.
 */
using Brarito.Rental.Model;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.Promotion
{
    public class CampaignTitles : ICampaignTitles
    {
        public bool Include { get; set; }
        public List<long> Titles { get; set; }

        public bool HasTitles
        {
            // False when Titles is null, because a null count compared with 0 is false.
            get { return this.Titles?.Count() > 0; }
        }
    }
}
