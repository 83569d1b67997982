namespace Brarito.BrokerServices.Proxy.ComponentModel
{
    // Beside the kiosk client service's transaction contract, which names it for a reservation pickup (the broker's
    // contract references this model, so it can't hold it).
    /// <summary>
    /// A disc of a reservation picked up, with its vend status.
    /// </summary>
    public interface IProductItem
    {
        string Barcode { get; set; }
        bool MultiDisc { get; set; }
        Brarito.KioskEngine.ComponentModel.LineItemStatus Status { get; set; }
    }
}
