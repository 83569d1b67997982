/*
 * Sends kiosk sessions queued as AddKioskSessionJson messages to a LocalService listener. The
 * queue and listener are static and shared because the analytics service registers its processor
 * only once, on the queue present when it is made. Each constructor registers the queue and
 * configuration stubs, and only the first creates the analytics service. A test enqueues a
 * session, runs the worker until a request or the stand-alone check arrives, and inspects the
 * result. Dispose stops the worker and empties the queue, the recorded requests and the Received
 * event, so the next test starts blank.
 */
using System;
using System.IO;
using System.Threading;
using Brarito.Core;
using Brarito.KioskDataServices.Proxy;
using Brarito.KioskDataServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Xunit;

namespace Brarito.Tests.Proxies
{
    /// <summary>
    /// Kiosk sessions go through the engine's queue to the kiosk data service (a local listener here). The
    /// analytics service registers its processor when it is made, and the proxy keeps the first URL it reads, so the queue and
    /// the service are shared by these tests.
    /// </summary>
    [Collection("Kiosk engine")]
    public class KioskDataServicesProxyTests : IDisposable
    {
        /// <summary>
        /// Shared by every test, so Dispose clears its records instead of making a new listener.
        /// </summary>
        private static readonly LocalService Service = new LocalService("{\"success\":true}");
        private static readonly QueueService Queue = new QueueService(Path.Combine(Path.GetTempPath(), "kioskdata-tests-" + Guid.NewGuid().ToString("N")));
        private readonly ManualResetEventSlim m_standAloneRead = new ManualResetEventSlim();
        /// <summary>
        /// False unless a test sets it; read by the application state stub.
        /// </summary>
        private bool m_standAlone;
        /// <summary>
        /// Static so that across all instances only the first creates the analytics service.
        /// </summary>
        private static bool s_registered;

        public KioskDataServicesProxyTests()
        {
            ServiceLocator.Instance.AddService(typeof(IQueueService), Queue);
            // Gives the URL with "kioskdata" appended and the key "data-key"; null for any other
            // member.
            ServiceLocator.Instance.AddService(typeof(IConfiguration), Stub<IConfiguration>.Of((name, args) =>
                name == "get_KioskDataServicesUrl" ? Service.Url + "kioskdata" : name == "get_KioskDataServicesKey" ? "data-key" : null));
            ServiceLocator.Instance.AddService(typeof(IStoreManager), Stub<IStoreManager>.Of((name, args) => name == "get_KioskId" ? (object)42L : null));
            ServiceLocator.Instance.AddService(typeof(IApplicationState), Stub<IApplicationState>.Of((name, args) =>
            {
                if (name != "get_IsStandAlone")
                    return null;
                m_standAloneRead.Set();
                return m_standAlone;
            }));
            // The engine start creates the service on its own queue; one made here registers with this queue.
            if (!s_registered)
                Assert.NotNull(Activator.CreateInstance(typeof(KioskSessionJsonAnalyticsService), true));
            s_registered = true;
        }

        public void Dispose()
        {
            Queue.StopQueueWorker();
            // Removes the message the stand-alone test leaves behind.
            Queue.Clear();
            // Takes the same lock the listener thread holds while adding.
            lock (Service.Requests)
                Service.Requests.Clear();
            // Reset so the next test's Wait needs a new request.
            Service.Received.Reset();
            foreach (var type in new[] { typeof(IQueueService), typeof(IConfiguration), typeof(IStoreManager), typeof(IApplicationState) })
                ServiceLocator.Instance.RemoveService(type);
        }

        [Fact]
        public void SessionPostsWithKioskAndActivityHeadersAndLeavesTheQueue()
        {
            Enqueue("session-1");
            Queue.StartQueueWorker();
            Assert.True(Service.Received.Wait(10000));
            Queue.StopQueueWorker();

            var request = Service.Requests[0];
            Assert.Equal("/kioskdata/api/KioskData/AddKioskSessionJson", request.Path);
            Assert.Equal("Bearer data-key", request.Headers["Authorization"]);
            Assert.Equal("42", request.Headers["x-brarito-kioskid"]);
            // The session ID travels as the activity ID header.
            Assert.Equal("session-1", request.Headers["x-brarito-activityid"]);
            // The body deserializes back to the request, with the session data unchanged.
            Assert.Equal("<session/>", request.Body.ToObject<AddKioskSessionRequest>().SessionData);
            Assert.Equal(0, QueuedMessages());
        }

        [Fact]
        public void StandAloneKioskSendsNothingAndKeepsTheSession()
        {
            m_standAlone = true;
            Enqueue("session-2");
            Queue.StartQueueWorker();
            Assert.True(m_standAloneRead.Wait(10000));
            Queue.StopQueueWorker();

            Assert.Empty(Service.Requests);
            Assert.Equal(1, QueuedMessages());
        }

        private static void Enqueue(string sessionId)
        {
            // Priority 10 under the message name AddKioskSessionJson, with IsUnCompressed set and
            // the data kept as the literal "<session/>".
            Queue.Enqueue(10, "AddKioskSessionJson", new AddKioskSessionRequest { KioskId = 42, SessionId = sessionId, IsUnCompressed = true, SessionData = "<session/>" });
        }

        private static int QueuedMessages()
        {
            int count = 0;
            Queue.ForEach(m => count++);
            return count;
        }
    }
}
