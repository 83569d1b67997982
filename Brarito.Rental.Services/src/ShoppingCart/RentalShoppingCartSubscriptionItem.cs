/*
 * Puts a subscription purchase in the cart as a single new item whose price and tax rate are read
 * live from the wrapped subscription product, not from the base backing fields.
 */
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class RentalShoppingCartSubscriptionItem : BaseRentalShoppingCartItem, IRentalShoppingCartSubscriptionItem
    {
        public RentalShoppingCartSubscriptionItem(ISubscriptionProduct subscriptionProduct)
        {
            SubscriptionProduct = subscriptionProduct;
            Action = RentalShoppingCartItemAction.New;
            Quantity = 1;
            // Goes to the base SetTaxRate, which is not overridden, so it only fills the unused
            // backing field; it also dereferences subscriptionProduct, so a null argument throws
            // here.
            TaxRate = subscriptionProduct.TaxRate;
            // Any null link in the session chain leaves TempPassword null rather than throwing.
            TempPassword = Session.Session.Instance?.PersonalizationSession?.SubscriptionData?.TempPassword;
        }

        public ISubscriptionProduct SubscriptionProduct { get; set; }

        public string TempPassword { get; set; }

        public override string ToString()
        {
            return string.Format("RentalShoppingCartSubscriptionItem: SubscriptionType: {0}, SubscriptionId: {1}",
                SubscriptionProduct?.SubscriptionType, SubscriptionProduct?.SubscriptionId);
        }

        protected override decimal GetPrice()
        {
            // With no product, Price and so ExtendedPrice read as zero, whatever was set through
            // the setter.
            return SubscriptionProduct?.Price ?? 0.00M;
        }

        protected override decimal GetTaxRate()
        {
            return SubscriptionProduct?.TaxRate ?? 0.0M;
        }
    }
}
