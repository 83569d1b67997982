/*
 * More-like-this title ids for a product group, a bulk refresh for several groups, and the groups'
 * sort order.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Products
{
    public interface IKioskClientServiceProductGroups
    {
        List<long> GetMoreLikeThis(long productGroupId);

        void RefreshAllMLTData(List<long> productGroupIds);

        ProductGroupSortOrder GetSortOrder();
    }
}
