/*
 * Default queue message processor, named "KioskServices", that reports itself as the default and
 * lists no message types of its own. It decodes each message's bytes as ASCII text and passes them
 * to the kiosk services proxy. It returns true only when the proxy's response holds a true
 * "Success" entry. It declines without calling the proxy when there is no health service, the
 * server is busy or the store is standalone.
 */
using System.Collections.Generic;
using System.Text;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;

namespace Brarito.KioskServices.KernelExtension
{
    internal class DefaultMessageProcessorService : BaseQueueMessageProcessorService
    {
        public override string Name
        {
            get { return "KioskServices"; }
        }

        public override bool IsDefault
        {
            get { return true; }
        }

        public override List<string> SupportedMessageTypes
        {
            get { return new List<string>(); }
        }

        public override ProcessMessageDelegate ProcessMessage
        {
            get { return OnProcessMessage; }
        }

        private static bool OnProcessMessage(IMessage message, out IDictionary<string, object> response)
        {
            response = new Dictionary<string, object>();

            var healthServices = ServiceLocator.Instance.GetService<IHealthServices>();
            var storeServices = ServiceLocator.Instance.GetService<IStoreServices>();

            // Declining here leaves the response as the empty dictionary created above.
            if (healthServices == null || healthServices.IsServerBusy || storeServices.IsStandAlone)
            {
                return false;
            }

            try
            {
                var encodedMessage = Encoding.ASCII.GetString(message.Data);
                response = KioskServicesProxy.Instance.ExecuteMessage(encodedMessage);

                // A "Success" value that is not a bool makes the cast throw, which the catch below
                // turns into false.
                return response.ContainsKey("Success") && (bool)response["Success"];
            }
            catch
            {
                // If the proxy call throws, the response stays empty; if only the cast fails, the
                // proxy's response is kept.
                return false;
            }
        }
    }
}
