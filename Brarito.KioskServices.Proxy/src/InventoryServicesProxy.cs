/*
 * Forwards kiosk inventory events (disc returns, inventory snapshots, fraud flags and disc-action
 * jobs) to one of two back ends. The back end is chosen on each call by a flag read from
 * IConfiguration. One route awaits the kiosk client service. The other runs on a thread-pool
 * thread and either puts a message on IQueueService or sends it live through
 * KioskServicesProxy.ExecuteMessage. Every worker raises the shared m_working counter before its
 * work and lowers it in a finally block, so CanSwitch reports false while any call is still
 * running. Outcomes reach callers only as a RemoteServiceResult queued through ICallbackService,
 * never as a return value. The boolean properties at the end read and write switches in one
 * section of the machine settings store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.ComponentModel;
using Brarito.Rental.Model.Local;
using Brarito.Rental.Model.Transaction;
using Error = Brarito.KioskEngine.ComponentModel.Error;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Holds no service references of its own. Each method resolves what it needs from
    /// ServiceLocator at the moment it runs, so a registration changed at runtime affects the next
    /// call.
    /// </summary>
    internal class InventoryServicesProxy : IInventoryServices
    {
        /// <summary>
        /// Counts calls still in flight across all workers. It is changed only through Interlocked
        /// because pool threads and await continuations touch it concurrently. Example: two returns
        /// and one snapshot running give 3, and CanSwitch stays false until all three finally
        /// blocks have brought it back to 0.
        /// </summary>
        private int m_working;
        public bool CanSwitch()
        {
            // True only when the counter is exactly zero, meaning no worker has entered its try
            // block without yet reaching its closing finally.
            return m_working == 0;
        }

        /// <summary>
        /// Does nothing, so work already queued or awaiting keeps running and still raises its
        /// callback.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Also empty. Deactivating neither cancels in-flight calls nor resets m_working.
        /// </summary>
        public void Deactivate()
        {
        }

        public void Return(string storeNumber, ReturnType returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName, RemoteServiceCallback callback)
        {
            // The configuration flag is read on every call, so flipping it affects only returns
            // that start afterwards.
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendReturnToKioskClientService)
            {
                KioskClientServiceReturn(storeNumber, returnType, barcode, deck, slot, returnTime, failedSecurityRead, fileName, callback);
                // The early return keeps the two routes exclusive: a return is sent to exactly one
                // back end.
                return;
            }
            KioskServicesReturn(storeNumber, returnType, barcode, deck, slot, returnTime, failedSecurityRead, fileName, callback);
        }

        /// <summary>
        /// Because this is async void, the caller gets control back at the first await and cannot
        /// observe failures. Every exception is caught here and reported only through the callback.
        /// </summary>
        private async void KioskClientServiceReturn(string storeNumber, ReturnType returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName, RemoteServiceCallback callback)
        {
            ErrorList errors = null;
            try
            {
                // The increment happens before the await, so CanSwitch already reports busy while
                // the remote call is pending.
                Interlocked.Increment(ref m_working);
                IReturnResult result = await ServiceLocator.Instance.GetService<IKioskClientService>().Transaction.ReturnAsync(storeNumber, returnType, barcode, returnTime, deck, slot, failedSecurityRead, fileName);

                // A null result and an unsuccessful one are treated alike: both become a single
                // Q999 error with fixed text. Any detail inside the result is not carried to the
                // caller.
                if (result == null || !result.Success)
                {
                    errors = new ErrorList { Error.NewError("Q999", "Non 200 level result returned from the ReturnAsync call..", "") };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in InventoryServicesProxy.KioskClientServiceReturn.", ex);
                // The exception's message and the exception object both travel in the error, so
                // the callback receiver sees what was thrown.
                errors = new ErrorList
                {
                    Error.NewError("Q999", ex.Message, ex)
                };
            }
            finally
            {
                // The nested try/finally guarantees the counter is lowered even if resolving the
                // callback service or building the payload throws.
                try
                {
                    if (callback != null)
                    {
                        ICallbackService instance2 = ServiceLocator.Instance.GetService<ICallbackService>();
                        if (instance2 != null)
                        {
                            // The payload starts as a success, and only an error list can turn it
                            // into a failure.
                            RemoteServiceResult payload = new RemoteServiceResult
                            {
                                Success = true
                            };
                            if (errors != null)
                            {
                                payload.Errors.AddRange(errors);
                                // Success is recomputed from ContainsError over the added entries,
                                // rather than from whether the list merely has entries.
                                payload.Success = !payload.Errors.ContainsError();
                            }
                            // The callback is handed to ICallbackService as an entry instead of
                            // being invoked here, so it runs wherever that service dispatches its
                            // queue.
                            instance2.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback,
                                Result = payload,
                                Message = "Invoking callback from InventoryServicesProxy.Return."
                            });
                        }
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref m_working);
                }
            }
        }

        /// <summary>
        /// The macro values are read on the calling thread before queueing, and the pool delegate
        /// captures them as locals.
        /// </summary>
        private void KioskServicesReturn(string storeNumber, ReturnType returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName, RemoteServiceCallback callback)
        {
            IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
            string bundleVersion = service["ProductVersion"];
            string engineVersion = service["EngineVersion"];

            // The method returns as soon as the work item is queued. The message is built and
            // enqueued later on a pool thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                ErrorList errors = null;
                try
                {
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("Enqueue call to remote IInventoryServices.Return, URL: {0}", KioskServicesProxy.Instance.Url);

                    // Parses with the current culture and treats unzoned text as local time.
                    // Unparseable text falls back to the current local time after logging, so a
                    // bad timestamp still produces a message.
                    if (!DateTime.TryParse(returnTime, null, DateTimeStyles.AssumeLocal, out var result))
                    {
                        LogHelper.Instance.Log("Invalid date time passed to Return : {0}.", returnTime);
                        result = DateTime.Now;
                    }

                    var queueService = ServiceLocator.Instance.GetService<IQueueService>();
                    // int.Parse throws on a non-numeric or empty store number. The catch block
                    // then turns that into a Q999 error, and nothing is enqueued.
                    var queueItemMessage = new ReturnMessage
                    {
                        MessageType = "Return",
                        MessageId = Guid.NewGuid(),
                        KioskId = int.Parse(storeNumber),
                        EngineVersion = engineVersion,
                        BundleVersion = bundleVersion,
                        ReturnDate = result,
                        ReturnType = returnType,
                        Barcode = barcode,
                        Deck = deck,
                        Slot = slot,
                        FailedSecurityRead = failedSecurityRead
                    };

                    object message = null;

                    // A non-empty barcode wraps the message together with client data holding the
                    // barcode and file name. With no barcode, the bare ReturnMessage is sent and
                    // fileName is not included.
                    if (!string.IsNullOrEmpty(barcode))
                    {
                        message = new ReturnMessageWithClientData
                        {
                            ClientData = new ReturnMessageClientData
                            {
                                Barcode = barcode,
                                FileName = fileName
                            },
                            ReturnMessage = queueItemMessage
                        };
                    }
                    else
                    {
                        message = queueItemMessage;
                    }

                    // The list returned by Enqueue goes straight into the callback payload, so
                    // queueing errors reach the caller unchanged.
                    errors = queueService.Enqueue(200, "Return", message);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in InventoryServicesProxy.KioskServicesReturn.", ex);
                    errors = new ErrorList
                    {
                        Error.NewError("Q999", ex.Message, ex)
                    };
                }
                finally
                {
                        // Same reporting rule as the client-service return: the callback is queued
                        // only when one was supplied and ICallbackService resolves, and the
                        // counter is lowered regardless.
                        try
                        {
                            var instance2 = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (callback != null && instance2 != null)
                            {
                                RemoteServiceResult payload = new RemoteServiceResult
                                {
                                    Success = true
                                };
                                if (errors != null)
                                {
                                    payload.Errors.AddRange(errors);
                                    payload.Success = !payload.Errors.ContainsError();
                                }
                                instance2.EnqueueCallback(new RemoteServiceCallbackEntry
                                {
                                    Callback = callback,
                                    Result = payload,
                                    Message = "Invoking callback from InventoryServicesProxy.Return."
                                });
                            }
                        }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }
        /// <summary>
        /// Routes by SendInventorySnapshotToKioskClientService, read fresh on each call.
        /// </summary>
        public void Snapshot(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback)
        {
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendInventorySnapshotToKioskClientService)
            {
                KioskClientServiceSnapshot(storeNumber, items, callback);
            }
            else
            {
                KioskServicesSnapshot(storeNumber, items, callback);
            }
        }

        /// <summary>
        /// Queues a SoftSync message rather than sending it live. SnapshotImmediate reaches the
        /// live variant instead when the client-service flag is off.
        /// </summary>
        private void KioskServicesSnapshot(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                ErrorList errors = null;
                // The message id is generated once per snapshot. num receives the out value from
                // EnqueueOnlyOne.
                Guid guid = Guid.NewGuid();
                int num = 0;

                try
                {
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskServicesSnapshot - Enqueue soft sync call to kiosk services, URL: {0}", KioskServicesProxy.Instance.Url);

                    // Records held in the data service's removed queue are added to the snapshot.
                    // This route leaves those records in place; only the client-service route
                    // deletes them.
                    List<RemovedQueueItem> removedItems = ServiceLocator.Instance.GetService<IDataService>().GetRemovedQueueItems();

                    // The removed barcodes are logged only when there are some, to keep empty
                    // lines out of the log.
                    if (removedItems.Any())
                    {
                        LogHelper.Instance.Log($"InventoryServicesProxy.KioskServicesSnapshot - appending the following removed barcodes: {string.Join(",", removedItems.Select(ri => ri.Barcode))}");
                    }

                    IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
                    // The caller's read-only collection is copied into a new list before the
                    // removed items are appended, so the caller's data is not touched.
                    var invItems = new List<IInventoryItem>(items);
                    // ToInventoryItems converts the removed records into inventory items. Example:
                    // 10 stocked items and 2 removed records produce 12 InventoryItems.
                    invItems.AddRange(removedItems.ToInventoryItems());

                    // The anonymous object fixes the message's field names as written, including
                    // the lower-case kioskId. The raw removed records are carried alongside the
                    // merged list.
                    object message = new { 
                        MessageType = "SoftSync", 
                        MessageId = guid, 
                        kioskId = int.Parse(storeNumber), 
                        EngineVersion = macroService["EngineVersion"],
                        BundleVersion = macroService["ProductVersion"],
                        InventoryItems = invItems,
                        RemovedQueueItems = removedItems };

                    // EnqueueOnlyOne is used here instead of Enqueue. Its returned list drives
                    // both the log line and the callback payload.
                    errors = ServiceLocator.Instance.GetService<IQueueService>().EnqueueOnlyOne(200, "SoftSync", message, out num);

                    // Any entry in the list is logged as a failure, while the callback's Success
                    // depends on ContainsError. The two can therefore differ for a list with
                    // non-error entries.
                    if (errors.Count > 0)
                    {
                        LogHelper.Instance.Log($"InventoryServicesProxy.KioskServicesSnapshot - KS call to snapshot failed!  Errors returned: {errors.ToJson()}");
                    }
                    else
                    {
                        LogHelper.Instance.Log("InventoryServicesProxy.KioskServicesSnapshot - KS snapshot call successful");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskServicesSnapshot - An unhandled exception was raised!", ex);
                }
                finally
                {
                    // The finally block builds the payload from whatever errors holds, then lowers
                    // the counter in its own finally.
                    try
                    {
                        var instance2 = ServiceLocator.Instance.GetService<ICallbackService>();
                        if (callback != null && instance2 != null)
                        {
                            RemoteServiceResult payload = new RemoteServiceResult
                            {
                                Success = true
                            };
                            if (errors != null)
                            {
                                payload.Errors.AddRange(errors);
                                payload.Success = !payload.Errors.ContainsError();
                            }
                            instance2.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback,
                                Result = payload,
                                Message = "Invoking callback from InventoryServicesProxy.KioskServicesSnapshot."
                            });
                        }
                    }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }

        /// <summary>
        /// Async void again: the caller resumes at the first await, and everything, including
        /// removed-queue cleanup, is reported only through the callback.
        /// </summary>
        private async void KioskClientServiceSnapshot(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback)
        {
            ErrorList errors = null;

            try
            {
                Interlocked.Increment(ref m_working);
                LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceSnapshot - Enqueue soft sync call to kiosk client service, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);

                List<RemovedQueueItem> removedItems = ServiceLocator.Instance.GetService<IDataService>().GetRemovedQueueItems();

                // Logged whether or not the list is empty, in which case the joined text is blank.
                LogHelper.Instance.Log($"InventoryServicesProxy.KioskClientServiceSnapshot - appending the following removed barcodes: {string.Join(",", removedItems.Select(ri => ri.Barcode))}");

                // Copies the caller's items and appends converted removed records, exactly as the
                // queued route does.
                var itemList = new List<IInventoryItem>(items);
                itemList.AddRange(removedItems.ToInventoryItems());

                // Sends the store number and merged list directly and waits for the reply before
                // deciding anything about cleanup.
                var kioskClientServiceSnapshotResult = await ServiceLocator.Instance.GetService<IKioskClientService>().Inventory.SnapshotAsync(storeNumber, itemList);

                // A null or unsuccessful result is only logged, with code and description when the
                // result carries an error. No error is added to the payload, so only exceptions
                // turn the callback into a failure.
                if (kioskClientServiceSnapshotResult == null || !kioskClientServiceSnapshotResult.Success)
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceSnapshot - KCS call to snapshot failed!");

                    if (kioskClientServiceSnapshotResult?.Error != null)
                    {
                        LogHelper.Instance.Log($"InventoryServicesProxy.KioskClientServiceSnapshot - error returned: {kioskClientServiceSnapshotResult.Error.Code}, {kioskClientServiceSnapshotResult.Error.Description}");
                    }
                }
                else
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceSnapshot - KCS snapshot call successful");

                    // Removed-queue records are deleted only after a successful snapshot. After a
                    // failed one they stay in the data service and are included again in the next
                    // snapshot.
                    if (removedItems.Any())
                    {
                        var processingTasks = new List<Task>();
                        // One deletion task is started per record so they run side by side.
                        // Awaiting WhenAll makes the callback wait until every deletion has
                        // finished.
                        removedItems.ForEach(i => processingTasks.Add(DeleteRemovedQueueItem(i)));
                        await Task.WhenAll(processingTasks);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceSnapshot - An unhandled exception was raised!", ex);
                errors = new ErrorList
                {
                    Error.NewError("Q999", ex.Message, ex)
                };
            }
            finally
            {
                try
                {
                    var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                    if (callback != null && callbackService != null)
                    {
                        var payload = new RemoteServiceResult
                        {
                            Success = true
                        };

                        if (errors != null)
                        {
                            payload.Errors.AddRange(errors);
                            payload.Success = !payload.Errors.ContainsError();
                        }

                        callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                        {
                            Callback = callback,
                            Result = payload,
                            Message = "Invoking callback from InventoryServicesProxy.KioskClientServiceSnapshot."
                        });
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref m_working);
                }
            }
        }
  
        /// <summary>
        /// Runs the deletion on a pool thread via Task.Run and catches its own exceptions. The task
        /// therefore completes normally even when a delete fails, and WhenAll in the caller never
        /// faults because of it.
        /// </summary>
        private static async Task DeleteRemovedQueueItem(RemovedQueueItem item)
        {
            await Task.Run(
                () =>
                {
                    // The barcode and hash of each record are logged before the attempt, so a
                    // later failure can be matched to its record.
                    LogHelper.Instance.Log($"SoftSyncMessageProcessorService.Delete - deleting removedqueue record for barcode: {item.Barcode} with hash: {item.HashId}");

                    try
                    {
                        ServiceLocator.Instance.GetService<IDataService>().DeleteRemovedQueueItem(item);
                    }
                    catch (Exception livEx)
                    {
                        LogHelper.Instance.Log($"SoftSyncMessageProcessorService.Delete - exception trying to delete removedqueue record for barcode: {item.Barcode}!", livEx);
                        // With no IStoreManager resolved, the null-conditional operators give a
                        // kiosk id of 0 for the alert.
                        var kioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0;
                        // A failed delete raises a health alert carrying the hash and barcode. The
                        // alert is skipped silently when IHealthServices does not resolve.
                        ServiceLocator.Instance.GetService<IHealthServices>()?.SendAlert(kioskId.ToString(), "TitleEmpty", "RemovedQueueDeleteFail", $"Unable to delete RemovedQueue record for hash: {item.HashId}, barcode: {item.Barcode}", DateTime.Now, null, null, false);
                    }
                });
        }

        /// <summary>
        /// With the client-service flag set, this route is identical to Snapshot. Only the
        /// kiosk-services route has a separate live path.
        /// </summary>
        public void SnapshotImmediate(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback)
        {
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendInventorySnapshotToKioskClientService)
            {
                KioskClientServiceSnapshot(storeNumber, items, callback);
            }
            else
            {
                KioskServicesSnapshotImmediate(storeNumber, items, callback);
            }
        }

        /// <summary>
        /// Sends the snapshot synchronously through ExecuteMessage on a pool thread instead of
        /// queueing it, and times the whole attempt.
        /// </summary>
        private void KioskServicesSnapshotImmediate(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The timer lives for the entire work item, so the recorded time covers building
                // the message, the call itself and the response handling.
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    Guid msgId = Guid.NewGuid();
                    // Unlike the queued routes, this result is not preset to success. Success is
                    // assigned only from the response.
                    KioskEngine.Environment.RemoteServiceResult remoteServiceResult = new KioskEngine.Environment.RemoteServiceResult();
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        LogHelper.Instance.Log("Live call to remote IInventoryServices.SnapshotImmediate, URL: {0}", KioskServicesProxy.Instance.Url);
                        var macroService = ServiceLocator.Instance.GetService<IMacroService>();
                        // This message carries only the caller's items, with neither removed-queue
                        // items nor a RemovedQueueItems field.
                        var msg = new
                        {
                            MessageType = "SoftSync",
                            MessageId = msgId,
                            kioskId = int.Parse(storeNumber),
                            EngineVersion = macroService["EngineVersion"],
                            BundleVersion = macroService["ProductVersion"],
                            InventoryItems = new List<IInventoryItem>(items)
                        };
                        IDictionary<string, object> iDictionary = KioskServicesProxy.Instance.ExecuteMessage(msg);
                        // The raw response is passed to health services to update online status
                        // before Success is read from it.
                        ServiceLocator.Instance.GetService<IHealthServices>().UpdateOnlineStatus(iDictionary);
                        // Success is true only when the response has a Success key whose value is
                        // true; a missing key gives false. A null response or a non-bool value
                        // throws, and the catch leaves Success as it was.
                        remoteServiceResult.Success = iDictionary.ContainsKey("Success") && (bool)iDictionary["Success"];
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in InventoryServicesProxy.SnapshotImmediate", ex);
                    }
                    finally
                    {
                        try
                        {
                            // The elapsed time is set in finally, so failed attempts also report
                            // how long they took.
                            remoteServiceResult.ExecutionTime = executionTimer.Elapsed;
                            ICallbackService instance2 = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (callback != null && instance2 != null)
                            {
                                // No Errors are attached on this route; a failure shows up only
                                // through Success.
                                instance2.EnqueueCallback(new RemoteServiceCallbackEntry
                                {
                                    Callback = callback,
                                    Result = remoteServiceResult,
                                    Message = "Invoking callback from InventoryServicesProxy.SnapshotImmediate"
                                });
                            }
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// A plain factory. Deck and slot are nullable, so an item can be created without a
        /// position.
        /// </summary>
        public IInventoryItem CreateInventoryItem(string barcode, int? deck, int? slot, InventoryItemStatus status)
        {
            return new InventoryItem
            {
                Barcode = barcode,
                Deck = deck,
                Slot = slot,
                Status = status
            };
        }

        /// <summary>
        /// Each access goes straight to the machine settings store under the Inventory Services
        /// section; nothing is cached. When the value is unset, the getter yields false.
        /// </summary>
        public bool LiveCall
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Inventory Services", "LiveCall", false);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Inventory Services", "LiveCall", value);
            }
        }

        /// <summary>
        /// Stored in the same section and defaults to false when absent.
        /// </summary>
        public bool EnableOutOfStockDisplay
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Inventory Services", "EnableOutOfStockDisplay", false);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Inventory Services", "EnableOutOfStockDisplay", value);
            }
        }

        /// <summary>
        /// The only switch here that defaults to true when no value is stored. The getter and
        /// setter keys are used exactly as written.
        /// </summary>
        public bool EnableSellThryOfNew
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Inventory Services", "EnableSellThruOfNew", true);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Inventory Services", "EnableSellThruOfnew", value);
            }
        }

        /// <summary>
        /// Stored and read under the key SimulateServerBusyFailure, default false. Nothing in this
        /// class acts on it.
        /// </summary>
        public bool SimulateServerBusyError
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Inventory Services", "SimulateServerBusyFailure", false);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Inventory Services", "SimulateServerBusyFailure", value);
            }
        }

        /// <summary>
        /// Stored and read under the key SimulateCommunicationFailure, default false. This class
        /// does not consult it.
        /// </summary>
        public bool SimulateCommunicationsFailure
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Inventory Services", "SimulateCommunicationFailure", false);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Inventory Services", "SimulateCommunicationFailure", value);
            }
        }

        /// <summary>
        /// Async void, so callers cannot await the fraud report and learn its outcome only through
        /// completeCallback.
        /// </summary>
        public async void UpdateFraudStatus(string storeNumber, string barcode, string isFraud, string readTime, RemoteServiceCallback completeCallback, long? transactionId = null, long? discId = null, DateTime? returnDate = null)
        {
            // Every report carries FraudType set to Paper. DiscId and ReturnDate are added only
            // when supplied, and ReturnDate is written in the round-trip "o" format.
            var properties = new Dictionary<string, string> { { "FraudType", "Paper" } };
            if (discId != null)
            {
                properties.Add("DiscId", discId.Value.ToString());
            }

            if (returnDate != null)
            {
                properties.Add("ReturnDate", returnDate.Value.ToString("o"));
            }

            if (ServiceLocator.Instance.GetService<IConfiguration>().SendDiscFraudToKioskClientService)
            {
                // readTime must match yyyyMMddHHmmss exactly under the invariant culture. Example:
                // a 12-digit value lacking seconds fails and becomes the current local time.
                var date2 = !DateTime.TryParseExact(readTime, "yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out var result) ? DateTime.Now : result;
                // isFraud and transactionId are not passed on this route; the client service
                // receives only the store, barcode, parsed date and properties.
                await KioskClientServiceUpdateFraudStatus(storeNumber, barcode, date2, completeCallback, properties);
            }
            else
            {
                // The raw readTime string is passed on, and the queued worker parses it itself.
                KioskServicesUpdateFraudStatus(storeNumber, barcode, isFraud, readTime, completeCallback, transactionId, properties);
            }
        }

        private void KioskServicesUpdateFraudStatus(string storeNumber, string barcode, string isFraud, string readTime, RemoteServiceCallback completeCallback, long? transactionId = null, Dictionary<string, string> properties = null)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                ErrorList errors = null;
                // Success is left unset here and changes only when Enqueue returns a list.
                RemoteServiceResult payload = new RemoteServiceResult();
                try
                {
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("Enqueuing DiscFraud api call to KioskServices");

                    // Uses the same exact 14-digit format as the client-service route, with the
                    // current culture as provider, and falls back to the current local time.
                    if (!DateTime.TryParseExact(readTime, "yyyyMMddHHmmss", null, DateTimeStyles.None, out var readDate))
                    {
                        readDate = DateTime.Now;
                    }

                    IMacroService instance2 = ServiceLocator.Instance.GetService<IMacroService>();
                    IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
                    // bool.Parse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace. Any other text, such as "1" or "yes", throws, and the message is
                    // never enqueued.
                    object message = new
                    {
                        MessageType = "DiscFraud",
                        MessageId = Guid.NewGuid(),
                        KioskId = int.Parse(storeNumber),
                        EngineVersion = instance2["EngineVersion"],
                        BundleVersion = instance2["ProductVersion"],
                        Barcode = barcode,
                        IsFraud = bool.Parse(isFraud),
                        ReadTime = readDate,
                        TransactionId = transactionId,
                        Properties = properties
                    };
                    // Queued with 60 and the "DiscFraud" type. The returned list becomes the
                    // payload's errors.
                    errors = queueService.Enqueue(60, "DiscFraud", message);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in InventoryServicesProxy.UpdateFraudStatus.", ex);
                }
                finally
                {
                    try
                    {
                        ICallbackService instance2 = ServiceLocator.Instance.GetService<ICallbackService>();
                        // errors stays null when an exception stopped the work before Enqueue
                        // returned, so the payload keeps its initial state.
                        if (errors != null)
                        {
                            payload.Errors.AddRange(errors);
                            payload.Success = !payload.Errors.ContainsError();
                        }

                        // The entry is queued whatever the outcome, so completeCallback is always
                        // scheduled.
                        instance2.EnqueueCallback(new RemoteServiceCallbackEntry
                        {
                            Callback = completeCallback,
                            Result = payload,
                            Message = "Invoking completeCallback from InventoryServicesProxy.UpdateFraudStatus."
                        });
                    }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }

        /// <summary>
        /// Returns a Task rather than void so UpdateFraudStatus awaits it. The counter stays raised
        /// until its finally block runs.
        /// </summary>
        private async Task KioskClientServiceUpdateFraudStatus(string storeNumber, string barcode, DateTime readDate, RemoteServiceCallback callback, Dictionary<string, string> properties = null)
        {
            ErrorList errors = null;
            try
            {
                Interlocked.Increment(ref m_working);
                LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscFraudStatus - Enqueue call to kiosk client service, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);

                // Sends the pre-parsed date and the property dictionary built by
                // UpdateFraudStatus.
                var kioskClientServiceActionResult = await ServiceLocator.Instance.GetService<IKioskClientService>().Inventory.DiscFraudAsync(storeNumber, barcode, readDate, properties);

                // As with snapshots, a null or failed result is only logged, and the callback
                // still reports success.
                if (kioskClientServiceActionResult == null || !kioskClientServiceActionResult.Success)
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscFraudStatus - KCS call to disc action failed!");

                    if (kioskClientServiceActionResult?.Error != null)
                    {
                        LogHelper.Instance.Log($"InventoryServicesProxy.KioskClientServiceDiscFraudStatus - error returned: {kioskClientServiceActionResult.Error.Code}, {kioskClientServiceActionResult.Error.Description}");
                    }
                }
                else
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscFraudStatus - KCS disc action call successful");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscFraudService - An unhandled exception was raised!", ex);
                // Only exceptions produce an error for the callback, as a single Q999 entry
                // holding the exception.
                errors = new ErrorList
                {
                    Error.NewError("Q999", ex.Message, ex)
                };
            }
            finally
            {
                try
                {
                    var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();

                    if (callback != null && callbackService != null)
                    {
                        var payload = new RemoteServiceResult
                        {
                            Success = true
                        };

                        if (errors != null)
                        {
                            payload.Errors.AddRange(errors);
                            payload.Success = !payload.Errors.ContainsError();
                        }

                        callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                        {
                            Callback = callback,
                            Result = payload,
                            Message = "Invoking callback from InventoryServicesProxy.KioskClientServiceDiscFraudService."
                        });
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref m_working);
                }
            }
        }

        public void FmaDiscAction(string storeNumber, string username, string jobName, string jobTimeStamp, List<Dictionary<string, string>> actionList, RemoteServiceCallback completeCallback)
        {
            // Routes by SendDiscActionToKioskClientService, read on every call.
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendDiscActionToKioskClientService)
            {
                KioskClientServiceDiscAction(storeNumber, username, jobName, jobTimeStamp, actionList, completeCallback);
            }
            else
            {
                KioskServicesDiscAction(storeNumber, username, jobName, jobTimeStamp, actionList, completeCallback);
            }
        }

        /// <summary>
        /// Sends the job live through ExecuteMessage on a pool thread, not through IQueueService,
        /// and waits for the response there.
        /// </summary>
        private void KioskServicesDiscAction(string storeNumber, string username, string jobName, string jobTimeStamp, List<Dictionary<string, string>> actionList, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                RemoteServiceResult result = new RemoteServiceResult();
                try
                {
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("Enqueue call to remote IInventoryServices.FmaDiscAction, URL: {0}", KioskServicesProxy.Instance.Url);

                    //Convert UnLua date format, stamp is in "local" time.  So we need to store it that way.
                    var unLuaDate = UnLUATimmestamp(jobTimeStamp);
                    // The timestamp is sent as a dictionary of the local DateTime's Ticks, the
                    // literal kind Local, and the same moment as yyyy-MM-ddTHH:mm:ss text.
                    var dateString = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", unLuaDate);
                    var theTicksDate = new Dictionary<string, object> { { "theDate", unLuaDate.Ticks }, { "dateTimeKind", "Local" },
                        { "dateString", dateString } };

                    
                    IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();

                    // ReQueue is always false in this message. The action list is passed through
                    // unchanged as Discs.
                    var message = new
                    {
                        MessageType = "DiscAction",
                        UserName = username,
                        JobName = jobName,
                        TimeStamp = theTicksDate,
                        Discs = actionList,
                        MessageId = Guid.NewGuid(),
                        kioskId = int.Parse(storeNumber),
                        EngineVersion = macroService["EngineVersion"],
                        BundleVersion = macroService["ProductVersion"],
                        ReQueue = false
                    };

                    // ExecuteMessage blocks this pool thread until the response arrives, which is
                    // why the work runs off the caller's thread.
                    IDictionary<string, object> iDictionary = KioskServicesProxy.Instance.ExecuteMessage(message);
                    // Success requires a Success key holding true, the same rule as
                    // SnapshotImmediate. This response is not passed to health services.
                    result.Success = iDictionary.ContainsKey("Success") && (bool)iDictionary["Success"];
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in InventoryServicesProxy.KioskServicesDiscAction.", ex);
                }
                finally
                {
                    try
                    {
                        ICallbackService instance2 = ServiceLocator.Instance.GetService<ICallbackService>();
                        // The entry is queued whatever happened. The result carries only Success,
                        // so an exception shows up as Success left unset, with no Errors attached.
                        instance2.EnqueueCallback(new RemoteServiceCallbackEntry
                        {
                            Callback = completeCallback,
                            Result = result,
                            Message = "Invoking completeCallback from InventoryServicesProxy.KioskServicesDiscAction."
                        });
                    }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }
        /// <summary>
        /// Async void client-service counterpart of the disc action. It reports only through the
        /// callback.
        /// </summary>
        private async void KioskClientServiceDiscAction(string storeNumber, string username, string jobName, string jobTimeStamp, List<Dictionary<string, string>> actionList, RemoteServiceCallback callback)
        {
            ErrorList errors = null;
            try
            {
                Interlocked.Increment(ref m_working);
                LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscAction - Enqueue call to kiosk client service, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);

                // The timestamp is converted before the remote call. A null or short jobTimeStamp
                // throws inside the conversion and is reported as a Q999 error.
                var timeStamp = UnLUATimmestamp(jobTimeStamp);

                // Sends the DateTime directly, rather than the ticks dictionary used by the
                // kiosk-services route.
                var kioskClientServiceActionResult = await ServiceLocator.Instance.GetService<IKioskClientService>().Inventory.DiscActionAsync(storeNumber, username, jobName, timeStamp, actionList);

                // Failure of the remote action is only logged, and the callback still reports
                // success unless an exception occurred.
                if (kioskClientServiceActionResult == null || !kioskClientServiceActionResult.Success)
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscAction - KCS call to disc action failed!");

                    if (kioskClientServiceActionResult?.Error != null)
                    {
                        LogHelper.Instance.Log($"InventoryServicesProxy.KioskClientServiceDiscAction - error returned: {kioskClientServiceActionResult.Error.Code}, {kioskClientServiceActionResult.Error.Description}");
                    }
                }
                else
                {
                    LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscAction - KCS disc action call successful");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryServicesProxy.KioskClientServiceDiscAction - An unhandled exception was raised!", ex);
                errors = new ErrorList
                {
                    Error.NewError("Q999", ex.Message, ex)
                };
            }
            finally
            {
                try
                {
                    var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                    if (callback != null && callbackService != null)
                    {
                        var payload = new RemoteServiceResult
                        {
                            Success = true
                        };

                        if (errors != null)
                        {
                            payload.Errors.AddRange(errors);
                            payload.Success = !payload.Errors.ContainsError();
                        }

                        callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                        {
                            Callback = callback,
                            Result = payload,
                            Message = "Invoking callback from InventoryServicesProxy.KioskClientServiceDiscAction."
                        });
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref m_working);
                }
            }
        }

        /// <summary>
        /// Reads the first 12 characters of source as four year digits, then month, day, hour and
        /// minute, two digits each. It rebuilds them as "yyyy-MM-dd HH:mm:00" text and parses that.
        /// Characters after the twelfth are ignored, and fewer than 12 throw
        /// ArgumentOutOfRangeException from Substring.
        /// </summary>
        private DateTime UnLUATimmestamp(string source)
        {
            var builder = new System.Text.StringBuilder(source.Substring(0, 4));
            builder.Append("-");
            builder.Append(source.Substring(4, 2));
            builder.Append("-");
            builder.Append(source.Substring(6, 2));
            builder.Append(" ");
            builder.Append(source.Substring(8, 2));
            builder.Append(":");
            builder.Append(source.Substring(10, 2));
            builder.Append(":");
            // Seconds are always zero, so the result is truncated to the minute even if the source
            // has more digits.
            builder.Append("00");
            var dateString = builder.ToString();
            // Parsed with the current culture and treated as local time. Digits that form no valid
            // value, such as month digits of 13, fail here.
            if (DateTime.TryParse(dateString, null, DateTimeStyles.AssumeLocal, out DateTime theDate))
            {
                return theDate;
            }

            // A failed parse falls back to the current local time instead of throwing, so the job
            // is still sent.
            return DateTime.Now;
        }

        /// <summary>
        /// Internal, so only this assembly creates the proxy. Nothing needs setting up because
        /// every dependency is resolved per call.
        /// </summary>
        internal InventoryServicesProxy()
        {
        }
    }
}
