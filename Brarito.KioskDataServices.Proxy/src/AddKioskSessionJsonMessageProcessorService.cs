/*
 * Routes queued messages of type "AddKioskSessionJson" to the proxy's AddKioskSessionJson call,
 * using the base processing with no payload conversion hooks.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskDataServices.Proxy
{
    internal class AddKioskSessionJsonMessageProcessorService : BaseMessageProcessorService
    {
        public override ProxyDelegate ProxyMethod
        {
            get { return KioskDataServicesProxy.Instance.AddKioskSessionJson; }
        }

        public override List<String> SupportedMessageTypes
        {
            get { return new List<String> { "AddKioskSessionJson" }; }
        }
    }
}
