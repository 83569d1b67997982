/*
 * Routes queued "UploadDiscImage" messages to the proxy's AWS disc image upload call. The shared
 * processing logic is in BaseMessageProcessorService.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using System.Collections.Generic;

namespace Brarito.FraudServices.Proxy
{
    internal class AWSUploadDiscImageMessageProcessorService : BaseMessageProcessorService
    {
        public override List<string> SupportedMessageTypes => new List<string> { "UploadDiscImage" };
        protected override ProxyDelegate ProxyMethod => FraudServicesProxy.Instance.AwsUploadDiscImage;
    }
}
