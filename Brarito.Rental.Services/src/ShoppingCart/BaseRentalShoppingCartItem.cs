/*
 * Holds one rental cart line: sequence, action and quantity as plain properties, with price and
 * tax rate read and written through protected virtual hooks so a subclass can take them from
 * another source instead of the backing fields. ExtendedPrice multiplies whatever Price returns by
 * Quantity.
 */
using System;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class BaseRentalShoppingCartItem : IBaseRentalShoppingCartItem
    {
        private decimal _price;

        public RentalShoppingCartItemSequence Sequence { get; set; }
        public RentalShoppingCartItemAction Action { get; set; }
        public decimal Quantity { get; set; }

        public decimal Price
        {
            get { return GetPrice(); }
            set { SetPrice(value); }
        }

        protected virtual decimal GetPrice()
        {
            return _price;
        }

        protected virtual void SetPrice(decimal price)
        {
            _price = price;
        }

        public decimal ExtendedPrice
        {
            // Goes through the Price getter, so an overridden GetPrice feeds this total; e.g.
            // Price 3.99 and Quantity 2 give 7.98.
            get { return Price*Quantity; }
        }

        private decimal _taxRate;

        public decimal TaxRate
        {
            get { return GetTaxRate(); }
            set { SetTaxRate(value); }
        }

        protected virtual decimal GetTaxRate()
        {
            return _taxRate;
        }

        protected virtual void SetTaxRate(decimal taxRate)
        {
            _taxRate = taxRate;
        }
    }
}
