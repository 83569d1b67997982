using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    /// <summary>
    /// A disc picked to fill a merchandizing order; WasSent records that its status went to the
    /// kiosk client service.
    /// </summary>
    public class MerchOrderBarcode
    {
        public string Barcode { get; set; }

        public uint TitleId { get; set; }

        public InventoryStatusCode Code { get; set; }

        public bool WasSent { get; set; }
    }
}
