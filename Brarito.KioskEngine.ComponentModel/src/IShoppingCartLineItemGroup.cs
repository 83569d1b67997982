/*
 * Declares a group of cart lines: AddLineItem builds a line from its fields and returns it, and
 * the group also holds the item list and the totals.
 */
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface IShoppingCartLineItemGroup
    {
        IShoppingCartLineItem AddLineItem(string barcode, LineItemStatus status, decimal price, decimal quantity, string productFamily, string productType, ItemSourceType sourceType);
        IShoppingCartTotal Totals { get; }
        IList<IShoppingCartLineItem> Items { get; }
    }
}
