/*
 * Routes queued "BarcodeTracking" messages to the proxy's AWS barcode tracking call. The shared
 * processing logic is in BaseMessageProcessorService.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using System.Collections.Generic;

namespace Brarito.FraudServices.Proxy
{
    internal class AWSBarcodeTrackingMessageProcessorService : BaseMessageProcessorService
    {
        public override List<string> SupportedMessageTypes => new List<string> { "BarcodeTracking" };
        protected override ProxyDelegate ProxyMethod => FraudServicesProxy.Instance.AwsBarcodeTracking;
    }
}
