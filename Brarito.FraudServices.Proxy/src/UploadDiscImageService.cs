/*
 * Accepts disc images from kiosk code and queues them for delivery to the fraud services as
 * "UploadDiscImage" messages. Setting IsActive to true registers a queue processor, choosing the
 * AWS or older sender from configuration at that moment; setting it false unregisters it.
 * UploadDiscImage checks that the service is active and the barcode is set, then does the work on
 * a thread-pool thread. There it builds an UploadDiscImageRequest with the image in Base64,
 * enqueues it with the configured priority, and passes the outcome to completeCallback through
 * ICallbackService.
 */
using Brarito.Core;
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.States;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

namespace Brarito.FraudServices.Proxy
{
    public class UploadDiscImageService : IUploadDiscImageService
    {
        /// <summary>
        /// Shared instance. The private constructor keeps other code from creating one.
        /// </summary>
        public static UploadDiscImageService Instance
        {
            get
            {
                return Singleton<UploadDiscImageService>.Instance;
            }
        }

        /// <summary>
        /// The processor registered at the last activation, kept so deactivation can unregister
        /// that same object. It is null when no processor is registered.
        /// </summary>
        private IQueueMessageProcessorService _queueMessageProcessorService;
        private bool _isActive;
        public int TimerInterval { get; set; }
        public int MaxBatchSize { get; set; }
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Registration runs only on a real change, so setting true twice does not register
                // a second processor.
                if (_isActive != value)
                {
                    _isActive = value;

                    LogHelper.Instance.Log($"Setting UploadDiscImageService.IsActive = {_isActive}");

                    if (_isActive)
                        RegisterWithQueueService();
                    else
                        UnRegisterWithQueueService();
                }
            }
        }

        private UploadDiscImageService()
        {
        }

        private void RegisterWithQueueService()
        {
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();

            if (queueService != null)
            {
                // Missing configuration falls back to the older processor. The choice stays fixed
                // until the service is deactivated and activated again, even if the setting
                // changes.
                bool awsMessageProcessorEnabled = ServiceLocator.Instance.GetService<IConfiguration>()?.AwsUploadDiscImageEnabled ?? false;
                _queueMessageProcessorService = awsMessageProcessorEnabled ? (IQueueMessageProcessorService)new AWSUploadDiscImageMessageProcessorService() : (IQueueMessageProcessorService)new OldUploadDiscImageMessageProcessorService();
                queueService.RegisterMessageProcessorService(_queueMessageProcessorService);
            }
            else
                LogHelper.Instance.Log($"Error in UploadDiscImageService.RegisterWithQueueService.  Unable to find QueueService.");
        }

        private void UnRegisterWithQueueService()
        {
            if (_queueMessageProcessorService != null)
            {
                // The reference is cleared even when no queue service is found.
                ServiceLocator.Instance.GetService<IQueueService>()?.UnRegisterMessageProcessorService(_queueMessageProcessorService);
                _queueMessageProcessorService = null;
            }
        }

        public void UploadDiscImage(int kioskId, 
            string barcode,
            ImageType imageType,
            long? transactionId,
            byte[] image,
            bool? hardwareSupportsIRScan,
            string cpAccountNumber,
            RemoteServiceCallback completeCallback)
        {
            // When the service is inactive or the barcode is null, the request is only logged and
            // completeCallback is never invoked.
            if (_isActive)
            {
                if (barcode == null)
                    LogHelper.Instance.Log($"Error in UploadDiscImage.  barcode is null.");
                else
                    AddDiscImageToQueue(kioskId, barcode, imageType, transactionId, image, hardwareSupportsIRScan, cpAccountNumber, completeCallback);
            }
            else
                LogHelper.Instance.Log($"Unable to add disc image info to queue because UploadDiscImageService is not active");
        }

        private void AddDiscImageToQueue(int kioskId,
            string barcode,
            ImageType imageType,
            long? transactionId,
            byte[] image,
            bool? hardwareSupportsIRScan,
            string cpAccountNumber,
            RemoteServiceCallback completeCallback)
        {
            // Runs asynchronously, so UploadDiscImage returns before the image is queued. The
            // outcome reaches the caller only through the enqueued callback.
            ThreadPool.QueueUserWorkItem(o =>
            {
                ErrorList errors = null;
                RemoteServiceResult result = new RemoteServiceResult();

                try
                {
                    errors = AddDiscImageToMessageQueue(kioskId, barcode, imageType, transactionId, image, hardwareSupportsIRScan, cpAccountNumber);

                    if (!errors.ContainsError())
                        LogHelper.Instance.Log($"Added barcode {barcode} image to the message queue.");
                    else
                    {
                        LogHelper.Instance.Log($"Error in AddDiscImageToQueue.");
                        errors.ToLogHelper();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log($"An unhandled exception was raised in UploadDiscImageService.AddDiscImageToMessageQueue.", e);
                    // errors is still null here, so the finally block leaves Success false.
                    result.Success = false;
                }
                finally
                {
                    // The callback is always enqueued, even after an exception. If errors is null
                    // and no exception was raised, result keeps its default Success value.
                    ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();

                    // Success becomes true exactly when the collected errors hold no error entry
                    // according to ContainsError.
                    if (errors != null)
                    {
                        result.Errors.AddRange(errors);
                        result.Success = !result.Errors.ContainsError();
                    }

                    callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                    {
                        Callback = completeCallback,                        
                        Result = result,
                        Message = $"Invoking completeCallback from UploadDiscImageService.AddDiscImageToMessageQueue."
                    });
                }
            });
        }

        /// <summary>
        /// Builds and enqueues the request, and returns the queue's error list, or null when no
        /// IQueueService is registered. Exceptions are logged and rethrown so AddDiscImageToQueue
        /// can report them.
        /// </summary>
        private ErrorList AddDiscImageToMessageQueue(int kioskId,
            string barcode,
            ImageType imageType,
            long? transactionId,
            byte[] image,
            bool? hardwareSupportsIRScan,
            string cpAccountNumber)
        {
            ErrorList errors = new ErrorList();

            try
            {
                LogHelper.Instance.Log($"Adding barcode {barcode} image to message queue.");

                IQueueService queueProcessor = ServiceLocator.Instance.GetService<IQueueService>();
                IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
                IConfiguration configuration = ServiceLocator.Instance.GetService<IConfiguration>();
                // Throws if configuration is missing. The exception is passed on to the caller,
                // and the callback result reports failure.
                byte priority = (byte)configuration.UploadDiscImageMessagePriority;

                bool awsMessageProcessorEnabled = configuration.AwsUploadDiscImageEnabled;

                IHardwareState hardwareState = ServiceLocator.Instance.GetService<IHardwareState>();
                // Hardware values are optional: a missing IHardwareState leaves both null and adds
                // no property.
                int? cameraType = hardwareState?.CurrentCameraGeneration;
                int? decoderType = hardwareState?.BarcodeDecoder;

                // A null image makes Convert.ToBase64String throw, so the callback reports
                // failure.
                string base64 = Convert.ToBase64String(image);
                UploadDiscImageRequest discImageRequest = new UploadDiscImageRequest
                {
                    KioskId = kioskId,
                    Barcode = barcode,
                    TransactionId = transactionId,
                    Image = base64,
                    ImageType = (byte)imageType,
                    PropertyBag = new Dictionary<string, string>(),
                    SupportsCameraFraudScan = hardwareSupportsIRScan
                };

                // Camera generation is sent only from 3 up. For example, 2 adds nothing, while 4
                // adds "CameraType" = "4".
                if (cameraType != null && cameraType >= 3)
                    discImageRequest.PropertyBag.Add("CameraType", cameraType.ToString());

                // Decoder type is sent only when it is 1 or more.
                if (decoderType != null && decoderType >= 1)
                    discImageRequest.PropertyBag.Add("DecoderType", decoderType.ToString());

                // The account number is added only for the AWS sender and only when a transaction
                // id exists; the value itself may be null.
                if (awsMessageProcessorEnabled && transactionId.HasValue)
                    discImageRequest.PropertyBag.Add("CPAccountNumber", cpAccountNumber);

                // The type string matches SupportedMessageTypes of both upload processors, so
                // either registered processor can take the message.
                errors = queueProcessor?.Enqueue(priority, "UploadDiscImage", discImageRequest);
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log($"An unhandled exception was raised in UploadDiscImageService.AddDiscImageToMessageQueue.", e);
                throw;
            }

            return errors;
        }
    }
}
