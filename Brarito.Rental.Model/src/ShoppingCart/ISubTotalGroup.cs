/*
 * Subtotal figures for the cart lines sharing one item action, covering amount, discount, tax
 * rates and totals; all are read-only except Action.
 */
using System;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface ISubTotalGroup
	{
		RentalShoppingCartItemAction Action { get; set; }
		decimal Amount { get; }
		Decimal? DiscountedAmount { get; }
		Decimal DiscountAmountUsed { get; }
		Decimal TaxAmount { get; }
		Decimal TaxRate { get; }
		Decimal DigitalTaxRate { get; }
		Decimal NonDigitalTaxRate { get; }
		Decimal SubTotal { get; }
		Decimal GrantTotal { get; }
	}
}
