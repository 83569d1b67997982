/*
 * Processes "SoftSync" queue messages in three stages that the base class takes as delegates.
 * Before processing, the message payload is read for removed-queue items, which are handed on as
 * client data. Processing forwards the ASCII-decoded message to the kiosk services proxy and uses
 * the same busy and standalone checks and "Success" test as the default processor. After a
 * successful run, each removed-queue record carried in the client data is deleted locally on its
 * own background task, and any failed delete is logged and raised as a health alert. The client
 * data object is the only state that links the first stage to the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Local;

namespace Brarito.KioskServices.KernelExtension
{
    internal class SoftSyncMessageProcessorService : BaseQueueMessageProcessorService
    {
        /// <summary>
        /// Payload shape for deserializing message data; only the removed-item list is read from
        /// it.
        /// </summary>
        private class ClientDataMessage
        {
            public List<RemovedQueueItem> RemovedQueueItems { get; set; }
        }

        public override string Name
        {
            get { return "SoftSync"; }
        }

        public override bool IsDefault
        {
            get { return false; }
        }

        public override List<string> SupportedMessageTypes
        {
            get 
            { 
                // Built from Name, so the only supported type is "SoftSync".
                return new List<string> { Name }; 
            }
        }

        public override BeforeMessageProcessingDelegate BeforeMessageProcessing
        {
            get
            {
                return OnBeforeMessageProcessing;
            }
        }

        public override MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully
        {
            get { return OnMessageProcessedSuccessfully; }
        }

        public override ProcessMessageDelegate ProcessMessage
        {
            get { return OnProcessMessage; }
        }

        /// <summary>
        /// Client data is set to the list only when it has at least one item; a missing queue
        /// service, a null payload, a null list or an empty list all give null.
        /// </summary>
        private static void OnBeforeMessageProcessing(IMessage message, out object clientData)
        {
            var queueService = ServiceLocator.Instance.GetService<IQueueService>();
            var retval = queueService?.GetObjectFromMessageData<ClientDataMessage>(message);

            if (retval != null && retval.RemovedQueueItems != null && retval.RemovedQueueItems.Any())
            {
                clientData = retval.RemovedQueueItems;
                return;
            }

            clientData = null;
        }

        private static bool OnProcessMessage(IMessage message, out IDictionary<string, object> response)
        {
            response = new Dictionary<string, object>();

            var healthServices = ServiceLocator.Instance.GetService<IHealthServices>();
            var storeServices = ServiceLocator.Instance.GetService<IStoreServices>();

            // Returning false here skips the proxy and leaves the response empty.
            if (healthServices == null || healthServices.IsServerBusy || storeServices.IsStandAlone)
            {
                return false;
            }

            try
            {
                var encodedMessage = Encoding.ASCII.GetString(message.Data);
                response = KioskServicesProxy.Instance.ExecuteMessage(encodedMessage);

                return response.ContainsKey("Success") && (bool)response["Success"];
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the delete on a thread-pool thread. A failure in the data service is logged and
        /// sent as an alert rather than thrown, so one bad record does not fault the task.
        /// </summary>
        private static async Task Delete(RemovedQueueItem item)
        {
            await Task.Run(() =>
            {
                LogHelper.Instance.Log($"SoftSyncMessageProcessorService.Delete - deleting removedqueue record for barcode: {item.Barcode} with hash: {item.HashId}");
                try
                {
                    var dataService = ServiceLocator.Instance.GetService<IDataService>();
                    dataService.DeleteRemovedQueueItem(item);
                }
                catch(Exception e)
                {
                    LogHelper.Instance.Log($"SoftSyncMessageProcessorService.Delete - exception trying to delete removedqueue record for barcode: {item.Barcode}!", e);
                    var healthService = ServiceLocator.Instance.GetService<IHealthServices>();
                    var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                    // Without a store manager the alert goes out with the kiosk id "0".
                    var storeId = (storeManager?.KioskId ?? 0L).ToString();
                    healthService?.SendAlert(storeId, "TitleEmpty", "RemovedQueueDeleteFail", $"Unable to delete RemovedQueue record for hash: {item.HashId}, barcode: {item.Barcode}", DateTime.Now);
                }
            });
        }

        /// <summary>
        /// As an async void handler, it returns to its caller at the first await, and the deletions
        /// finish after that.
        /// </summary>
        private static async void OnMessageProcessedSuccessfully(IMessage message, IDictionary<string, object> result, object clientData)
        {
            if (clientData != null)
            {
                // Any client data that is not a removed-item list is ignored, so nothing is
                // deleted.
                var removedItems = clientData as List<RemovedQueueItem>;
                if (removedItems != null && removedItems.Any())
                {
                    var processingTasks = new List<Task>();
                    // Each Delete call starts at once, so all records are deleted concurrently,
                    // one task per item.
                    removedItems.ForEach(i => 
                    {
                        processingTasks.Add(Delete(i));
                    });

                    await Task.WhenAll(processingTasks);
                }
            }
        }
    }
}
