/*
 * Keeps barcode scan records in a cache file and later forwards them to the queue service in
 * batches. Setting IsActive first removes any existing timer and message processor; turning it on
 * then registers a new processor and starts a timer that flushes the cache.
 * AddBarcodeTrackingInfoToQueue appends one record to the file, and the flush reads the file,
 * enqueues batches and writes back whatever was not sent. Both hold _cacheLock and report errors
 * through Complete.
 */
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.FraudServices;
using Brarito.Core;
using IConfiguration = Brarito.Rental.Model.IConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Brarito.FraudServices.Proxy
{
    /// <summary>
    /// Singleton that keeps barcode tracking records in its cache file and moves them onto the message queue in
    /// batches of MaxBatchSize every TimerInterval. Setting IsActive registers or unregisters the queue processor.
    /// </summary>
    public class BarcodeTrackingService : IBarcodeTrackingService
    {
        public static BarcodeTrackingService Instance => Singleton<BarcodeTrackingService>.Instance;

        /// <summary>
        /// Holding this lock from read to write keeps a flush from overwriting a record appended
        /// between its read and its write.
        /// </summary>
        private readonly object _cacheLock = new object();
        private readonly BarcodeTrackingInfoCacheFile _cacheFile = new BarcodeTrackingInfoCacheFile();
        private IQueueMessageProcessorService _queueMessageProcessorService;
        private Timer _timer;
        private bool _isActive;
        /// <summary>
        /// Milliseconds, used as both first delay and period; read only when IsActive turns true,
        /// so a change applies from the next activation.
        /// </summary>
        public int TimerInterval { get; set; } = 60000;
        public int MaxBatchSize { get; set; } = 100;
        /// <summary>
        /// Cast to byte when each batch is enqueued.
        /// </summary>
        public int BarcodeTrackingMessagePriority { get; set; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Assigning the current value does nothing, so the running timer and processor are
                // kept.
                if (_isActive != value)
                {
                    _isActive = value;
                    LogHelper.Instance.Log($"Setting BarcodeTrackingService.IsActive = {_isActive}");
                    // Teardown runs on both transitions, so reactivating never leaves two timers
                    // or two registered processors.
                    _timer?.Dispose();
                    _timer = null;
                    if (_queueMessageProcessorService != null)
                        ServiceLocator.Instance.GetService<IQueueService>()?.UnRegisterMessageProcessorService(_queueMessageProcessorService);
                    _queueMessageProcessorService = null;
                    if (_isActive)
                    {
                        // Missing configuration counts as false and selects
                        // OldBarcodeTrackingMessagePriorityService's sibling, the old processor.
                        bool awsMessageProcessorEnabled = ServiceLocator.Instance.GetService<IConfiguration>()?.AwsUploadDiscImageEnabled ?? false;
                        _queueMessageProcessorService = awsMessageProcessorEnabled ? (IQueueMessageProcessorService)new AWSBarcodeTrackingMessageProcessorService() : new OldBarcodeTrackingMessageProcessorService();
                        ServiceLocator.Instance.GetService<IQueueService>()?.RegisterMessageProcessorService(_queueMessageProcessorService);
                        // The timer passes no callback, so scheduled flush results are only
                        // logged.
                        _timer = new Timer(o => AddCachedBarcodeTrackingInfosToMessageQueue(null), null, TimerInterval, TimerInterval);
                    }
                }
            }
        }

        public void AddBarcodeTrackingInfoToQueue(IBarcodeTrackingInfo barcodeTrackingInfo, RemoteServiceCallback completeCallback = null)
        {
            LogHelper.Instance.Log("logging barcode tracking for: " + barcodeTrackingInfo.ToJson());
            var errors = new ErrorList();
            // While inactive the record is not cached, and BT001 is reported instead.
            if (!_isActive)
                errors.Add(Error.NewError("BT001", "BarcodeTrackingService is not active.", "The barcode tracking info is not kept."));
            else
                lock (_cacheLock)
                {
                    // Set on every call so the cache file follows the engine's current data path.
                    _cacheFile.DataPath = ServiceLocator.Instance.GetService<IEngineApplication>()?.DataPath;
                    // A failed read starts from an empty list, so an unreadable cache file is
                    // replaced by one holding only the new record.
                    if (!_cacheFile.ReadBarcodeTrackingInfoCacheFile(out List<IBarcodeTrackingInfo> infos))
                        infos.Clear();
                    infos.Add(barcodeTrackingInfo);
                    if (!_cacheFile.WriteBarcodeTrackingInfoCacheFile(infos))
                        errors.Add(Error.NewError("BT002", "Unable to write the barcode tracking cache file.", _cacheFile.BarcodeTrackingInfoCacheFileNameFullPath));
                }
            Complete(completeCallback, errors);
        }

        public void AddCachedBarcodeTrackingInfosToMessageQueue(RemoteServiceCallback completeCallback)
        {
            var errors = new ErrorList();
            try
            {
                lock (_cacheLock)
                {
                    _cacheFile.DataPath = ServiceLocator.Instance.GetService<IEngineApplication>()?.DataPath;
                    _cacheFile.ReadBarcodeTrackingInfoCacheFile(out List<IBarcodeTrackingInfo> infos);
                    // Stops at the first error and keeps unsent records. Example: 250 cached with
                    // MaxBatchSize 100 gives batches of 100, 100 and 50; if the second fails, 150
                    // are written back.
                    while (infos.Count > 0 && !errors.ContainsError())
                    {
                        // A MaxBatchSize below 1 is treated as 1. Kiosk id and versions come from
                        // the batch's first record only; a non-numeric kiosk id is sent as 0.
                        var batch = infos.Take(Math.Max(1, MaxBatchSize)).Cast<BarcodeTrackingInfo>().ToList();
                        errors.AddRange(ServiceLocator.Instance.GetService<IQueueService>()?.Enqueue((byte)BarcodeTrackingMessagePriority, Constants.Messages.BarcodeTracking, new AddBarcodeTrackingRequest
                        {
                            KioskId = int.TryParse(batch[0].KioskId, out int kioskId) ? kioskId : 0,
                            EngineVersion = batch[0].KioskClientSoftwareVersion,
                            HalVersion = batch[0].HALSoftwareVersion,
                            BarcodeTrackingList = batch.Select(info => new AddBarcodeTracking
                            {
                                SourceName = info.SourceName,
                                BarcodesRead = info.BarcodesRead,
                                SecureBarcodesRead = info.SecureBarcodesRead,
                                Barcode = info.Barcode,
                                CameraType = (int)info.CameraType,
                                ScanDateTime = info.ScanDateTime.ToString("o"),
                                DecoderUsed = (int)info.DecoderUsed,
                                MarkedAsFraud = info.MarkedAsFraud,
                                ScanAttempt = info.ScanAttempt
                            }).ToList()
                        }) ?? new ErrorList { Error.NewError("BT003", "Unable to find QueueService.", "") });
                        // Records leave the list only after their batch was enqueued without
                        // error.
                        if (!errors.ContainsError())
                            infos.RemoveRange(0, batch.Count);
                    }
                    // Writes the remainder, which is an empty list when every batch was sent.
                    _cacheFile.WriteBarcodeTrackingInfoCacheFile(infos);
                }
            }
            catch (Exception e)
            {
                // If an exception is thrown before the write, the cache file keeps its earlier
                // contents; errors gathered so far are still passed to Complete.
                LogHelper.Instance.Log("An unhandled exception was raised in BarcodeTrackingService.AddCachedBarcodeTrackingInfosToMessageQueue.", e);
            }
            Complete(completeCallback, errors);
        }

        private static void Complete(RemoteServiceCallback completeCallback, ErrorList errors)
        {
            // Errors are logged whether or not a callback was given.
            errors.ToLogHelper();
            if (completeCallback == null)
                return;
            // Success is true only when no error was collected.
            var result = new RemoteServiceResult { Success = !errors.ContainsError() };
            result.Errors.AddRange(errors);
            // The callback is queued on the callback service rather than called here; without that
            // service it is never invoked.
            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry
            {
                Callback = completeCallback,
                Result = result,
                Message = "Invoking completeCallback from BarcodeTrackingService."
            });
        }

        /// <summary>
        /// Private so other code cannot construct its own copy; callers go through Instance.
        /// </summary>
        private BarcodeTrackingService()
        {
        }
    }
}
