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

        /// <summary>
        /// The disc snapshot, fraud status and field maintenance disc actions sent to the server, and the
        /// snapshot's item.
        /// </summary>
        void Snapshot(string storeNumber, System.Collections.ObjectModel.ReadOnlyCollection<Brarito.Rental.Model.IInventoryItem> items, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback callback);

        void UpdateFraudStatus(string storeNumber, string barcode, string isFraud, string readTime, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback, long? transactionId = null, long? discId = null, System.DateTime? returnDate = null);

        void FmaDiscAction(string storeNumber, string username, string jobName, string jobTimeStamp, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> actionList, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback);

        Brarito.Rental.Model.IInventoryItem CreateInventoryItem(string barcode, int? deck, int? slot, Brarito.Rental.Model.InventoryItemStatus status);
    }
}
