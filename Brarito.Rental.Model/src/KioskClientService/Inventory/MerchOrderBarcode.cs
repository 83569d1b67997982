namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    /// <summary>
    /// A disc picked to fill a merchandizing order; it stands in the rapid status catalogue in place
    /// of the disc's own entry. WasSent records that its status went to the kiosk client service.
    /// </summary>
    public class MerchOrderBarcode : Brarito.KioskEngine.ComponentModel.Inventory
    {
        public bool WasSent { get; set; }
    }
}
