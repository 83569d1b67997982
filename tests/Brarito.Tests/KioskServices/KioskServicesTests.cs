/*
 * Starts the kiosk engine in a new temporary data folder for each test and points the kiosk
 * services proxy at an HttpListener on a free loopback port. Answer serves one request on a
 * background task, replies with URL-encoded JSON and returns the decoded payload, so a test calls
 * it before the action that posts. Online puts in configuration and application state stubs that
 * answer null to every call and selects the REST protocol. Validate runs a promotion check through
 * the callback service. Dispose closes the listener, stops the queue worker and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy;
using Brarito.Rental.Model;
using Xunit;

namespace Brarito.Tests.KioskServices
{
    /// <summary>
    /// The kiosk services extension (030) loaded by the engine start, and its proxies (031) calling a local
    /// listener that stands in for the kiosk services' REST endpoint.
    /// </summary>
    [Collection("Kiosk engine")]
    public class KioskServicesTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "kiosk-services-tests-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_url;

        public KioskServicesTests()
        {
            KioskEngine.Engine.Start(m_dataPath);
            // Binding to port 0 makes the system pick a free port, which is released at once so
            // that the listener can take it; the prefix needs its trailing slash.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            m_url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/KioskServices/";
            port.Stop();
            m_listener.Prefixes.Add(m_url);
            m_listener.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
            // A queue worker started by one test would otherwise keep running into the next,
            // because the services are shared singletons.
            ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void EngineStartLoadsTheHostAndRegistersTheProxies()
        {
            Assert.Contains(ServiceLocator.Instance.GetService<IKernelExtensionService>().Extensions, e => e.Name == "Brarito.KioskServices.KernelExtension.KioskServicesHost");
            Assert.Same(PromotionServices.Instance, ServiceLocator.Instance.GetService<IPromotionServices>());
            Assert.NotNull(ServiceLocator.Instance.GetService<IStoreServices>());
            Assert.Same(HealthServicesProxy.Instance, ServiceLocator.Instance.GetService<Brarito.KioskServices.Proxy.ComponentModel.IHealthServices>());
        }

        [Fact]
        public void PromotionCodeIsValidatedByTheKioskServicesAndCalledBack()
        {
            // The listener is waiting before Validate posts, so the post gets this JSON back.
            Task<string> request = Answer("{\"Success\":true,\"Amount\":5,\"PromotionIntentCode\":\"DollarOff\"}");
            IRemoteServiceResult result = Validate("SAVE5");
            StringAssert(request.Result, "\"MessageType\":\"DiscountCodeValidation\"", "\"Code\":\"SAVE5\"", "\"KioskNumber\":1234");
            Assert.True(result.Success);
            Assert.Equal("Success", result.Properties["response"]);
            Assert.Equal(5, result.Properties["amount"]);
            Assert.Equal("DollarOff", result.Properties["promotion_intent"]);
        }

        [Theory]
        [InlineData("InvalidCode", "InvalidCode")]
        [InlineData("X-17", "MachineError")]
        public void RefusedCodeGivesTheServersErrorOrMachineError(string code, string response)
        {
            Answer("{\"Success\":false,\"Errors\":[{\"Code\":\"" + code + "\"}]}");
            IRemoteServiceResult result = Validate("OLD1");
            Assert.False(result.Success);
            Assert.Equal(response, result.Properties["response"]);
        }

        [Fact]
        public void EmailConfirmationIsStampedWithTheKiosksDateAndTime()
        {
            Online();
            Task<string> request = Answer("{\"Success\":true}");
            DateTime sent = DateTime.Now;
            ServiceLocator.Instance.GetService<Brarito.Rental.Model.Personalization.IMarketingServices>().SendEmailConfirm(1234, "fan@example.com", "77", r => { });
            string stamp = Regex.Match(request.Result, "\"dateString\":\"([^\"]*)\"").Groups[1].Value;
            // The stamp must parse in this exact format and fall within a minute of the time just
            // before the send.
            Assert.InRange(DateTime.ParseExact(stamp, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), sent.AddMinutes(-1), sent.AddMinutes(1));
        }

        [Fact]
        public void QueuedMessageIsSentByTheDefaultProcessorAndLeavesTheQueue()
        {
            Online();
            // With false, the worker sends; QueuedMessageWaitsWhileTheServerIsBusy sets true, and
            // the message stays queued.
            HealthServicesProxy.Instance.UpdateOnlineStatus(false);
            Task<string> request = Answer("{\"Success\":true}");
            IQueueService queue = ServiceLocator.Instance.GetService<IQueueService>();
            queue.Enqueue(200, "KioskAlert", new { MessageType = "KioskAlert", KioskId = 1234 });
            queue.StartQueueWorker();
            Assert.True(request.Wait(20000));
            StringAssert(request.Result, "\"MessageType\":\"KioskAlert\"", "\"KioskId\":1234");
            // Sending removes the message; polling allows for the worker removing it after the
            // reply.
            Assert.True(SpinWait.SpinUntil(() => Count(queue) == 0, 10000));
        }

        [Fact]
        public void QueuedSoftSyncReachesTheKioskServicesStandInThroughTheShippedSettingsWithoutTheRentalSetup()
        {
            string shipped = Path.Combine(m_dataPath, "shipped");
            Directory.CreateDirectory(shipped);
            // The engine starts again from a folder that holds only the shipped
            // MachineSettings.json, so the kiosk services address comes from that file and Online
            // is never called.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "MachineSettings.json"), Path.Combine(shipped, "MachineSettings.json"));
            KioskEngine.Engine.Start(shipped);
            HealthServicesProxy.Instance.UpdateOnlineStatus(false);
            using (PreferenceManager.PreferenceManagerTests.StartBackEnd())
            {
                IQueueService queue = ServiceLocator.Instance.GetService<IQueueService>();
                queue.Enqueue(200, "SoftSync", new { MessageType = "SoftSync", KioskId = 4321 });
                queue.StartQueueWorker();
                // Sent is given the SoftSync path and the id 4321, and the text it returns must
                // carry the kiosk id from the payload.
                Assert.Contains("\"KioskId\":4321", EngineApi.EngineApiTests.Sent("kioskservices/SoftSync", "4321"));
                Assert.True(SpinWait.SpinUntil(() => Count(queue) == 0, 10000));
                // The worker is stopped inside the using block, so it no longer runs once the back
                // end goes.
                queue.StopQueueWorker();
            }
        }

        [Fact]
        public void QueuedMessageWaitsWhileTheServerIsBusy()
        {
            Online();
            HealthServicesProxy.Instance.UpdateOnlineStatus(true);
            Task<string> request = Answer("{\"Success\":true}");
            IQueueService queue = ServiceLocator.Instance.GetService<IQueueService>();
            queue.Enqueue(200, "KioskAlert", new { MessageType = "KioskAlert", KioskId = 1234 });
            queue.StartQueueWorker();
            // No post within 3 seconds and one message still queued show that the busy flag held
            // the message back.
            Assert.False(request.Wait(3000));
            Assert.Equal(1, Count(queue));
        }

        private static int Count(IQueueService queue)
        {
            int count = 0;
            // The queue gives no count, so each message is counted as ForEach walks it.
            queue.ForEach(m => count++);
            return count;
        }

        private void Online()
        {
            ServiceLocator.Instance.AddService(typeof(IConfiguration), Stub<IConfiguration>.Of((name, args) => null));
            ServiceLocator.Instance.AddService(typeof(IApplicationState), Stub<IApplicationState>.Of((name, args) => null));
            KioskServicesProxy.Instance.Protocol = KioskServicesProtocol.Rest;
            KioskServicesProxy.Instance.Url = m_url;
        }

        private IRemoteServiceResult Validate(string code)
        {
            Online();
            IRemoteServiceResult result = null;
            PromotionServices.Instance.ValidatePromotionCode("1234", code, r => result = r);
            // The cast gives WaitForCallback and RunPending. The callback that sets result runs
            // only in RunPending, so result stays null until then.
            var callbacks = (CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
            Assert.True(callbacks.WaitForCallback(TimeSpan.FromSeconds(20)));
            callbacks.RunPending();
            return result;
        }

        /// <summary>
        /// Answers the next post with the JSON; gives the request's decoded payload.
        /// </summary>
        private Task<string> Answer(string json)
        {
            return Task.Run(() =>
            {
                HttpListenerContext context = m_listener.GetContext();
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                // The reply body is the URL-encoded JSON; the request body is a form of the shape
                // payload=…, and everything after that prefix is decoded.
                byte[] body = Encoding.UTF8.GetBytes(WebUtility.UrlEncode(json));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                return WebUtility.UrlDecode(form.Substring("payload=".Length));
            });
        }

        private static void StringAssert(string text, params string[] parts)
        {
            // Each part only has to occur somewhere in the text, in any order.
            foreach (string part in parts)
                Assert.Contains(part, text);
        }
    }
}
