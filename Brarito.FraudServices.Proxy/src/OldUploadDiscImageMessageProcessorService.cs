/*
 * Routes queued "UploadDiscImage" messages to the proxy's older fraud services endpoint instead of
 * the AWS one.
 */
using Brarito.KioskEngine.ComponentModel;
using System.Collections.Generic;

namespace Brarito.FraudServices.Proxy
{
    internal class OldUploadDiscImageMessageProcessorService : BaseMessageProcessorService
    {
        public override List<string> SupportedMessageTypes => new List<string> { "UploadDiscImage" };
        protected override ProxyDelegate ProxyMethod => FraudServicesProxy.Instance.OldUploadDiscImage;
    }
}
