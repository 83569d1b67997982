/*
 * The cart's totals and per-action subtotal groups; UpdateSubTotalGroups is the only method, and
 * the rest are read-only properties.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface ITotals
	{
		decimal SubTotal { get; }
		decimal TaxAmount { get; }
		decimal DiscountAmountUsed { get; }
		decimal ServiceFee { get; }
		decimal GrandTotal { get; }
		void UpdateSubTotalGroups();
		List<ISubTotalGroup> SubTotalGroups { get; }
	}
}
