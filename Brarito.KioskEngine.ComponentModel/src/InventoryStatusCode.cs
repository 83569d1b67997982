/*
 * Lists five inventory status codes, from Good through WrongTitle.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public enum InventoryStatusCode
    {
        Good,
        Thin,
        Rebalance,
        Return,
        WrongTitle
    }
}
