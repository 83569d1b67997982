/*
 * Holds a perks tier's title and yearly rental threshold, plus a list type for the tier table.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Services.Controllers
{
    public class PerksTier
    {
        public string Title { get; set; }
        public uint RangeLimit { get; set; }
    }

    public class PerksTiers : List<PerksTier>
    {

    }
}
