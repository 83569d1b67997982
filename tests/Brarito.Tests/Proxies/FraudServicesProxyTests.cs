/*
 * Sends disc image uploads through the engine's message queue to a LocalService listener and
 * checks what arrives. Each test starts the engine with a dictionary-backed configuration that
 * points both fraud URLs at the listener. It then swaps in stubs for kiosk ID, camera generation
 * and stand-alone state. Upload enqueues a three-byte image and waits for its callback; nothing
 * reaches the listener until the queue worker is started. The tests then check the recorded
 * request's path, headers and JSON body, or, for a stand-alone kiosk, that the message stays
 * queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Brarito.Core;
using Brarito.FraudServices.Proxy;
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Xunit;

namespace Brarito.Tests.Proxies
{
    /// <summary>
    /// Disc images go through the engine's queue to the fraud service (a local listener here).
    /// </summary>
    [Collection("Kiosk engine")]
    public class FraudServicesProxyTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "fraud-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Answers every request with success, so a sent message is removed from the queue.
        /// </summary>
        private readonly LocalService m_service = new LocalService("{\"success\":true}");
        /// <summary>
        /// Set when IsStandAlone is read; in the stand-alone test no request arrives, so this is
        /// the only signal to wait on.
        /// </summary>
        private readonly ManualResetEventSlim m_standAloneRead = new ManualResetEventSlim();
        /// <summary>
        /// Taken after the engine starts, so it is the engine's own queue.
        /// </summary>
        private IQueueService m_queue;

        public void Dispose()
        {
            // Deactivated first so no upload runs while the worker stops and the stubs are
            // removed.
            UploadDiscImageService.Instance.IsActive = false;
            m_queue.StopQueueWorker();
            m_service.Dispose();
            foreach (var type in new[] { typeof(IConfiguration), typeof(IStoreManager), typeof(IHardwareState), typeof(IApplicationState) })
                ServiceLocator.Instance.RemoveService(type);
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void DiscImagePostsToTheLegacyServiceAndLeavesTheQueue()
        {
            Start(standAlone: false, aws: false);
            var result = Upload();
            // This success comes from the enqueue callback, before any HTTP request; sending
            // happens only once the worker runs.
            Assert.True(result.Success);

            m_queue.StartQueueWorker();
            // Waits up to ten seconds for a recorded request; stopping the worker next keeps the
            // later checks from racing it.
            Assert.True(m_service.Received.Wait(10000));
            m_queue.StopQueueWorker();
            var request = m_service.Requests[0];
            Assert.Equal("/fraud/api/Fraud/discimage", request.Path);
            Assert.Equal("Bearer old-key", request.Headers["Authorization"]);
            var body = request.Body.ToDictionary();
            Assert.Equal("0123456789", body["Barcode"]);
            // "AQID" is the Base64 form of the bytes 1, 2, 3.
            Assert.Equal("AQID", body["Image"]);
            // On this route the property bag holds only CameraType, the hardware stub's generation
            // 4 carried as a string.
            Assert.Equal(new Dictionary<string, object> { { "CameraType", "4" } }, body["PropertyBag"]);
            // The success answer removed the message.
            Assert.Equal(0, QueuedMessages());
        }

        [Fact]
        public void CloudGatewayGetsApiKeyKioskIdAndAccountNumber()
        {
            Start(standAlone: false, aws: true);
            Upload();

            m_queue.StartQueueWorker();
            Assert.True(m_service.Received.Wait(10000));
            m_queue.StopQueueWorker();
            var request = m_service.Requests[0];
            Assert.Equal("/aws/api/frauddata/DiscImage", request.Path);
            Assert.Equal("aws-key", request.Headers["x-api-key"]);
            // The store manager's kiosk ID 42 (a long) is sent as text.
            Assert.Equal("42", request.Headers["x-brarito-kioskid"]);
            // "acct-9" is the account number passed to UploadDiscImage.
            Assert.Equal("acct-9", ((Dictionary<string, object>)request.Body.ToDictionary()["PropertyBag"])["CPAccountNumber"]);
        }

        [Fact]
        public void StandAloneKioskSendsNothingAndKeepsTheMessage()
        {
            Start(standAlone: true, aws: false);
            Upload();

            m_queue.StartQueueWorker();
            // No request will come, so the test waits for the stand-alone check instead of
            // Received.
            Assert.True(m_standAloneRead.Wait(10000));
            m_queue.StopQueueWorker();
            Assert.Empty(m_service.Requests);
            // The unsent message stays queued.
            Assert.Equal(1, QueuedMessages());
        }

        /// <summary>
        /// The engine start activates the upload service with the configuration registered before it; the stores'
        /// stand-ins replace what the engine's extensions registered.
        /// </summary>
        private void Start(bool standAlone, bool aws)
        {
            // Reset before the configuration is registered, so the engine start activates the
            // service with this test's settings.
            UploadDiscImageService.Instance.IsActive = false;
            var configuration = new Dictionary<string, object>
            {
                { "get_FraudServicesUrl", m_service.Url + "fraud" },
                { "get_FraudServicesKey", "old-key" },
                { "get_AwsFraudServicesUrl", m_service.Url + "aws/" },
                { "get_AwsFraudServicesKey", "aws-key" },
                { "get_AwsUploadDiscImageEnabled", aws },
                { "get_UploadDiscImageMessagePriority", 5 }
            };
            // Answers by getter name and returns null for any member missing from the table.
            ServiceLocator.Instance.AddService(typeof(IConfiguration), Stub<IConfiguration>.Of((name, args) => configuration.TryGetValue(name, out var value) ? value : null));
            KioskEngine.Engine.Start(m_dataPath);
            m_queue = ServiceLocator.Instance.GetService<IQueueService>();
            // Registered after the start so these, not the engine's, are read when the worker
            // sends.
            ServiceLocator.Instance.AddService(typeof(IStoreManager), Stub<IStoreManager>.Of((name, args) => name == "get_KioskId" ? (object)42L : null));
            ServiceLocator.Instance.AddService(typeof(IHardwareState), Stub<IHardwareState>.Of((name, args) => name == "get_CurrentCameraGeneration" ? (object)4 : null));
            ServiceLocator.Instance.AddService(typeof(IApplicationState), Stub<IApplicationState>.Of((name, args) =>
            {
                if (name != "get_IsStandAlone")
                    return null;
                // Signalled before returning so the waiting test wakes at the worker's first
                // check.
                m_standAloneRead.Set();
                return standAlone;
            }));
        }

        /// <summary>
        /// Uploads a three-byte image and returns the result its callback got.
        /// </summary>
        private static IRemoteServiceResult Upload()
        {
            IRemoteServiceResult result = null;
            // The lambda captures whatever result the callback receives into the local.
            UploadDiscImageService.Instance.UploadDiscImage(42, "0123456789", ImageType.Reduced, 777, new byte[] { 1, 2, 3 }, true, "acct-9", r => result = r);
            // The callback is queued on the engine's callback service rather than run inline, so
            // result stays null until RunPending runs it.
            var callbacks = (CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
            // Fails if no callback is pending within ten seconds.
            Assert.True(callbacks.WaitForCallback(TimeSpan.FromSeconds(10)));
            callbacks.RunPending();
            return result;
        }

        private int QueuedMessages()
        {
            int count = 0;
            // Counts by visiting every queued message.
            m_queue.ForEach(m => count++);
            return count;
        }
    }
}
