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
        /// The states, a state's banners and a banner's stores that have kiosks waiting to be installed (the
        /// control panel's kiosk configuration), handed to the callback.
        /// </summary>
        void GetPendingStates(Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback);

        void GetPendingBanners(int stateId, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback);

        void GetPendingStores(int bannerId, int stateId, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback);

        /// <summary>
        /// The store's market and remote-management server, handed to the callback.
        /// </summary>
        void GetOpsMarket(string storeNumber, Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback);
    }
}
