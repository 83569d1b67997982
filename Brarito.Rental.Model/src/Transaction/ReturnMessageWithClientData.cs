/*
 * Bundles a ReturnMessage with a ReturnMessageClientData carrying a barcode and a file name, so
 * both pass as one object.
 */
using Brarito.Rental.Model.KioskData;

namespace Brarito.Rental.Model.Transaction
{
    public class ReturnMessageWithClientData
    {
        public ReturnMessageClientData ClientData { get; set; }
        public ReturnMessage ReturnMessage { get; set; }
    }

    public class ReturnMessageClientData
    {
        public string Barcode { get; set; }
        public string FileName { get; set; }
    }
}
