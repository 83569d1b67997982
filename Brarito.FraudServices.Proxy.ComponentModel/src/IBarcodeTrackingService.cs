/*
 * Declares a service contract that queues barcode tracking records, moves cached records into a
 * message queue, and exposes timer, batch size, activity and priority settings.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.FraudServices;

namespace Brarito.FraudServices.Proxy.ComponentModel
{
    public interface IBarcodeTrackingService
    {
        /// <summary>
        /// completeCallback defaults to null, so callers may leave it out.
        /// </summary>
        void AddBarcodeTrackingInfoToQueue(IBarcodeTrackingInfo barcodeTrackingInfo, RemoteServiceCallback completeCallback = null);
        void AddCachedBarcodeTrackingInfosToMessageQueue(RemoteServiceCallback completeCallback);

        int TimerInterval { get; set; }
        int MaxBatchSize { get; set; }
        bool IsActive { get; set; }
        int BarcodeTrackingMessagePriority { get; set; }
    }
}
