using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using Brarito.Core;

namespace Brarito.FraudServices.Proxy
{
    public class BarcodeTrackingService : IBarcodeTrackingService
    {
        public static BarcodeTrackingService Instance => Singleton<BarcodeTrackingService>.Instance;

        public void AddBarcodeTrackingInfoToQueue(IBarcodeTrackingInfo barcodeTrackingInfo)
        {
            // Nothing is queued here; each record is only written to the log as JSON.
            LogHelper.Instance.Log("logging barcode tracking for: " + barcodeTrackingInfo.ToJson());
        }

        /// <summary>
        /// Private so other code cannot construct its own copy; callers go through Instance.
        /// </summary>
        private BarcodeTrackingService()
        {
        }
    }
}
