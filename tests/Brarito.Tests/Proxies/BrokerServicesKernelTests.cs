/*
 * Checks that the Lua function kernel.resvsvcs_cancel passes a reservation cancel to whatever
 * IKioskClientService the service locator holds, and that nothing is cancelled when no callback
 * service is registered. The constructor starts the engine on a fresh data folder and registers a
 * client service stub. That stub's transaction records the arguments of CancelReservation in
 * m_cancelled, and the tests read them from there. Dispose removes the stub, stops the queue
 * worker and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Kernel;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Xunit;

namespace Brarito.Tests.Proxies
{
    /// <summary>
    /// kernel.resvsvcs_cancel, which the broker services extension (001) registers from its kernel (010) at the
    /// engine's start, hands the cancel to the kiosk client service.
    /// </summary>
    [Collection("Kiosk engine")]
    public class BrokerServicesKernelTests : IDisposable
    {
        /// <summary>
        /// Unique for each instance, and xUnit builds the class anew for every test, so no two
        /// tests share engine data.
        /// </summary>
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "broker-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Arguments of the last CancelReservation call; it stays null when no cancel reached the
        /// transaction.
        /// </summary>
        private object[] m_cancelled;

        public BrokerServicesKernelTests()
        {
            KioskEngine.Engine.Start(m_dataPath);
            var transaction = Stub<IKioskClientServiceTransaction>.Of((name, args) =>
            {
                if (name == "CancelReservation")
                    m_cancelled = args;
                return null;
            });
            // The client service stub answers get_Transaction, the Transaction property's getter,
            // with the transaction stub, and answers every other member with null.
            ServiceLocator.Instance.AddService(typeof(IKioskClientService), Stub<IKioskClientService>.Of((name, args) => name == "get_Transaction" ? transaction : null));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IKioskClientService));
            ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void LuaCancelReachesTheKioskClientService()
        {
            KernelService.Instance.ExecuteChunk("cancelled = nil; kernel.resvsvcs_cancel('1234', 987654321, 'CUSTOMER', function(r) cancelled = r.success end)");
            // The fourth argument is the callback, so only the first three are compared; the Lua
            // number arrives as a long.
            Assert.Equal(new object[] { "1234", 987654321L, "CUSTOMER" }, m_cancelled.Take(3));
            ((RemoteServiceCallback)m_cancelled[3])(new RemoteServiceResult { Success = true });
            ((CallbackService)ServiceLocator.Instance.GetService<ICallbackService>()).RunPending();
            // The Lua function sees the result only after RunPending has drained the callback
            // service, so cancelled is read back after that call.
            Assert.Equal(true, KernelService.Instance.ExecuteChunk("return cancelled").Single());
        }

        [Fact]
        public void WithoutCallbackServiceNothingIsCancelled()
        {
            var callbacks = ServiceLocator.Instance.GetService<ICallbackService>();
            ServiceLocator.Instance.RemoveService(typeof(ICallbackService));
            try
            {
                KernelService.Instance.ExecuteChunk("kernel.resvsvcs_cancel('1234', 987654321, 'CUSTOMER', nil)");
            }
            finally
            {
                // Restored in finally so that Dispose and later tests still find the callback
                // service.
                ServiceLocator.Instance.AddService(typeof(ICallbackService), callbacks);
            }
            Assert.Null(m_cancelled);
        }
    }
}
