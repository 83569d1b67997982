/*
 * Collects the products a customer opts in to be emailed about when they become available, one
 * marketing opt-in item per product. Each item records the address held in EmailAddress at the
 * moment the product is added.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class ComingSoonOptinInfo : IComingSoonOptinInfo
    {
        public string EmailAddress { get; set; }
        public List<IOptInItem> OptInItems { get; } = new List<IOptInItem>();

        /// <summary>
        /// Adds nothing, without error, when the marketing service is not registered or returns no
        /// item. Nothing stops the same product id from being added twice, and a later change to
        /// EmailAddress does not reach items already added.
        /// </summary>
        public void AddProduct(long productId)
        {
            var optInItem = ServiceLocator.Instance.GetService<IMarketingServices>()?.NewOptInItem();
            if (optInItem != null)
            {
                optInItem.ItemId = productId;
                optInItem.Item_Type = KioskOptIntItemType.Product;
                optInItem.OptInMethodType = OptInMethodType.Email;
                optInItem.OptInMethodData = EmailAddress;
                optInItem.TemplateName = "EmailTemplate";
                optInItem.CampaignName = "ComingSoonRentalCampaign";

                OptInItems.Add(optInItem);
            }
        }

        /// <summary>
        /// Only the first item with a matching id is removed, so a product added twice needs two
        /// calls.
        /// </summary>
        public void RemoveProduct(long productId)
        {
            var item = OptInItems?.FirstOrDefault(x => x.ItemId == productId);
            if (item != null)
            {
                OptInItems.Remove(item);
            }
        }
    }
}
