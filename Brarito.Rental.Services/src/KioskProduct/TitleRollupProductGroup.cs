/*
 * Product group snapshot held by MovieTitle. CopyFrom copies id, name and type id and puts the
 * product ids into a new list, so edits on either side stay separate; SortOrderPosition starts at
 * 0 for callers to set. A null group or a null id list makes CopyFrom throw.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Services.KioskProduct
{
    public class TitleRollupProductGroup
    {
        public long ProductGroupId { get; set; }
        public String ProductGroupName { get; set; }
        public int ProductGroupTypeId { get; set; }
        public List<long> ProductIds { get; set; }
        public int SortOrderPosition { get; set; }

        public static TitleRollupProductGroup CopyFrom(ProductGroup pg)
        {
            List<long> copiedPids = new List<long>();

            copiedPids.AddRange(pg.ProductIds);

            return new TitleRollupProductGroup()
            {
                ProductGroupId = pg.ProductGroupId,
                ProductGroupName = pg.ProductGroupName,
                ProductGroupTypeId = pg.ProductGroupTypeId,
                ProductIds = copiedPids,
                SortOrderPosition = 0
            };
        }
    }
}
