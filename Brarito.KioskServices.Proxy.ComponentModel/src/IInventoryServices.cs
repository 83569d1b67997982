namespace Brarito.KioskServices.Proxy.ComponentModel
{
    public interface IInventoryServices
    {
        bool LiveCall { get; set; }

        bool EnableOutOfStockDisplay { get; set; }

        bool EnableSellThryOfNew { get; set; }

        bool SimulateServerBusyError { get; set; }

        bool SimulateCommunicationsFailure { get; set; }

        /// <summary>
        /// Sends a disc's return (where it was put back, when, and the fraud check's outcome) to the server.
        /// </summary>
        void Return(string storeNumber, Brarito.Rental.Model.ReturnType returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback callback);
    }
}
