using System;

namespace Brarito.Core
{
    /// <summary>
    /// The store settings that the kiosk services proxy (031) keeps and its preference pages (030) show.
    /// </summary>
    public partial interface IStoreServices
    {
        bool IsStandAlone { get; set; }

        int StoreNumberInteger { get; }

        bool RunInitialSync { get; set; }

        string InitialSyncType { get; set; }

        bool SynchronizeTimeToServer { get; set; }

        DateTime? GetRebootTime();

        bool ShouldRunInitialSync();

        string GetInitialSyncType();

        void SetRunInitialSync(bool flag);

        /// <summary>
        /// The store's market and remote-management server, handed to the callback.
        /// </summary>
        void GetOpsMarket(string storeNumber, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback);
    }
}
