namespace Brarito.Rental.Model.Cache
{
    /// <summary>
    /// A disc barcode at its position ("deck@slot") in the kiosk, with its inventory status.
    /// </summary>
    public class BarcodeProduct
    {
        public string Barcode { get; set; }

        public string Position { get; set; }

        public int Deck { get; set; }

        public int Slot { get; set; }

        public string Status { get; set; }
    }
}
