/*
 * Declares one cart line: a barcode, quantity, status, product family and type, and source type.
 * It has a single Price plus a dictionary of named prices that SetPrice fills.
 */
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface IShoppingCartLineItem
    {
        void SetPrice(string name, decimal value);
        void SetStatus(LineItemStatus status);
        decimal Price { get; }
        string Barcode { get; }
        decimal Quantity { get; }
        LineItemStatus Status { get; }
        IDictionary<string, decimal> Prices { get; }
        string ProductFamily { get; }
        string ProductType { get; }
        ItemSourceType SourceType { get; }
    }
}
