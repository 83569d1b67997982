/*
 * Handles queued "UpdateMerchandizingStatus" messages by exposing the inventory service's
 * ProcessQueuedMerchandStatusUpdates as the proxy method and HandleMessageResults as the success
 * callback. The callback reads the result dictionary. When the call succeeded, any updates the
 * server rejected are enqueued again under the same message type. Every other outcome is only
 * logged.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskClientService.Inventory;
using System.Collections.Generic;

namespace Brarito.Rental.Services.KioskClientService.Inventory
{
    public class KcsUpdateMerchStatusMessageProcessorService : BaseMessageProcessorService
    {
        public override List<string> SupportedMessageTypes
        {
            get { return new List<string> { "UpdateMerchandizingStatus" }; }
        }

        public override ProxyDelegate ProxyMethod
        {
            get { return KioskClientService.Instance.Inventory.ProcessQueuedMerchandStatusUpdates; }
        }

        public override MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully
        {
            get { return HandleMessageResults; }
        }

        /// <summary>
        /// The dictionary must hold a bool under the lowercase "success" key. A missing key throws
        /// KeyNotFoundException, and a value that is not a bool throws InvalidCastException.
        /// </summary>
        private void HandleMessageResults(IMessage message, IDictionary<string, object> result, object clientData)
        {            
            if((bool)result["success"])
            {
                // The indexer needs a "FailedUpdates" key to be present. Because of the "as" cast,
                // a value of any other type becomes null and is handled by the null branch.
                var failedUpdates = result["FailedUpdates"] as List<MerchStatusUpdate>;
                if(failedUpdates != null && failedUpdates.Count > 0)
                {
                    LogHelper.Instance.Log($"{nameof(KcsUpdateMerchStatusMessageProcessorService)}.MessageProcessed: {failedUpdates.Count} updates failed on server, re-adding to queue.");
                    // Only the rejected updates go back on the queue, as one new message with the
                    // same "UpdateMerchandizingStatus" type, so they can be retried without
                    // resending the ones that succeeded.
                    ServiceLocator.Instance.GetService<IQueueService>().Enqueue(105, "UpdateMerchandizingStatus", failedUpdates);
                }
                else if (failedUpdates == null)
                    LogHelper.Instance.Log($"{nameof(KcsUpdateMerchStatusMessageProcessorService)}.MessageProcessed: null list of failed updates received.");
                else
                    LogHelper.Instance.Log($"{nameof(KcsUpdateMerchStatusMessageProcessorService)}.MessageProcessed: No failed updates to requeue.");
            }
            else
                LogHelper.Instance.Log($"{nameof(KcsUpdateMerchStatusMessageProcessorService)}.MessageProcessed: Send updates call failed. Original message will still be in queue.");
        }
    }
}
