/*
 * Routes queued "BarcodeTracking" messages to the proxy's older fraud services endpoint instead of
 * the AWS one.
 */
using Brarito.KioskEngine.ComponentModel;
using System.Collections.Generic;

namespace Brarito.FraudServices.Proxy
{
    internal class OldBarcodeTrackingMessageProcessorService : BaseMessageProcessorService
    {
        public override List<string> SupportedMessageTypes => new List<string> { "BarcodeTracking" };
        protected override ProxyDelegate ProxyMethod => FraudServicesProxy.Instance.OldBarcodeTracking;
    }
}
