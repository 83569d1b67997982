namespace Brarito.KioskServices.Proxy.ComponentModel
{
    public interface IInventoryServices
    {
        bool LiveCall { get; set; }

        bool EnableOutOfStockDisplay { get; set; }

        bool EnableSellThryOfNew { get; set; }

        bool SimulateServerBusyError { get; set; }

        bool SimulateCommunicationsFailure { get; set; }
    }
}
