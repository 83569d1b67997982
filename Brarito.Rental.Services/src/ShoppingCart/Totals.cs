/*
 * Builds cart-wide totals by keeping one SubTotalGroup per distinct item action and summing their
 * figures. The constructor builds the groups from the cart's current items, and later changes to
 * the cart's set of actions show only after UpdateSubTotalGroups runs again. Service fee and its
 * tax come straight from the cart, so GrandTotal is group subtotals plus fee plus all tax.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class Totals : ITotals
    {
        private IRentalShoppingCart _rentalShoppingCart;

        public List<ISubTotalGroup> _subTotalGroups = new List<ISubTotalGroup>();

        public Totals(IRentalShoppingCart rentalShoppingCart)
        {
            _rentalShoppingCart = rentalShoppingCart;
            UpdateSubTotalGroups();
        }

        public decimal SubTotal =>
            _subTotalGroups.Sum(x => x.SubTotal);

        public decimal TaxAmount =>
            _subTotalGroups.Sum(x => x.TaxAmount) + (_rentalShoppingCart?.ServiceFee?.TaxAmount).GetValueOrDefault();

        public decimal DiscountAmountUsed =>
            _subTotalGroups.Sum(x => x.DiscountAmountUsed);

        public decimal ServiceFee =>
             (_rentalShoppingCart?.ServiceFee?.ActualAmount).GetValueOrDefault();

        public decimal GrandTotal =>
            SubTotal + ServiceFee + TaxAmount;

        public void UpdateSubTotalGroups()
        {
            // With no cart the list stays empty and every total reads zero.
            if (_rentalShoppingCart == null)
                return;
            // Add what's new
            foreach (RentalShoppingCartItemAction eachAction in _rentalShoppingCart.Items.Select(x => x.Action).Distinct())
            {
                // Only actions lacking a group get one, so existing groups are kept and never
                // duplicated.
                if (!_subTotalGroups.Any(x => x.Action == eachAction))
                    _subTotalGroups.Add(new SubTotalGroup(_rentalShoppingCart) { Action = eachAction });
            }

            // remove what's old
            List<ISubTotalGroup> removeGroups = new List<ISubTotalGroup>();
            // Stale groups are collected first and removed in a second loop, because removing from
            // the list while enumerating it would throw.
            foreach (ISubTotalGroup eachGroup in _subTotalGroups.Where(x => !_rentalShoppingCart.Items.Any(y => y.Action == x.Action)))
            {
                removeGroups.Add(eachGroup);
            }
            foreach (ISubTotalGroup eachGroup in removeGroups)
            {
                _subTotalGroups.Remove(eachGroup);
            }
        }

        public List<ISubTotalGroup> SubTotalGroups => _subTotalGroups;
    }
}
