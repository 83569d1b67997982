/*
 * Holds loyalty points to earn or redeem for one shopping cart title item, and decides from that
 * item whether the points can be redeemed.
 */
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.ShoppingCart;
using System;

namespace Brarito.Rental.Services.Loyalty
{
    public class LoyaltyPointsRecord : ILoyaltyPointsRecord
    {
        /// <summary>
        /// May be null, in which case CanRedeem is always false.
        /// </summary>
        private IRentalShoppingCartTitleItem _rentalShoppingCartItem;

        public LoyaltyPointsRecord(IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            _rentalShoppingCartItem = rentalShoppingCartItem;
        }

        public int ? PointsToBeEarned { get; set; }

        public int ? PointsToRedeem { get; set; }

        public bool ToBeRedeemed { get; set; }

        public bool CanRedeem
        {
            get
            {
                bool blnCanRedeem = false;
                // A null PointsToRedeem compares as false, so it behaves like zero. ToBeRedeemed
                // is not consulted, so this reports eligibility, not the customer's choice.
                if (PointsToRedeem > 0 && _rentalShoppingCartItem != null && _rentalShoppingCartItem.Action == RentalShoppingCartItemAction.Normal)
                {
                    blnCanRedeem = true;
                }
                return blnCanRedeem;
            }
        }

        /// <summary>
        /// Copies the three point values from source into this record and keeps this record's cart
        /// item; a null source leaves everything unchanged.
        /// </summary>
        public void Clone(ILoyaltyPointsRecord source)
        {
            if (source != null)
            {                
                PointsToBeEarned = source.PointsToBeEarned;
                PointsToRedeem = source.PointsToRedeem;
                ToBeRedeemed = source.ToBeRedeemed;
            }
        }
    }
}
