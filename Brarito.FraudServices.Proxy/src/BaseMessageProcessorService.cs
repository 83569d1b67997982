/*
 * Supplies the common queue message processor that the subclasses specialize. Each subclass names
 * the message types it accepts and the FraudServicesProxy method that sends them. ProcessMessage
 * hands the message bytes to that method and turns the returned dictionary into a success flag.
 * The before, after and success hooks are returned as null.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.States;
using System;
using System.Collections.Generic;
using static Brarito.FraudServices.Proxy.FraudServicesProxy;

namespace Brarito.FraudServices.Proxy
{
    internal abstract class BaseMessageProcessorService : IQueueMessageProcessorService
    {
        /// <summary>
        /// Uses the runtime type name, so each subclass reports its own name.
        /// </summary>
        public string Name { get { return GetType().Name; } }
        public bool IsDefault { get { return false; } }
        public abstract List<string> SupportedMessageTypes { get; }
        public delegate IDictionary<string, object> ProxyDelegate(byte[] payload);
        protected abstract ProxyDelegate ProxyMethod { get; }
        public BeforeMessageProcessingDelegate BeforeMessageProcessing { get { return null; } }
        public ProcessMessageDelegate ProcessMessage { get { return OnProcessMessage; } }
        public MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully { get { return null; } }
        public AfterMessageProcessedDelegate AfterMessageProcessed { get { return null; } }

        private bool OnProcessMessage(IMessage message, out IDictionary<string, object> response)
        {
            bool bSuccess = false;

            response = new Dictionary<string, object>();

            var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();
            // A missing application state is handled like stand-alone mode: the message is logged,
            // not sent, and false is returned.
            if (applicationState == null || applicationState.IsStandAlone)
                LogHelper.Instance.Log($"Unable to process message for {message.Type} because application is in stand alone mode");
            else
            {
                try
                {
                    LogHelper.Instance.Log($"Delivering message using message processor service: {GetType().Name}");
                    response = ProxyMethod(message.Data);
                    // Success comes only from a "success" key in the reply. A missing key or a
                    // null reply gives false. A non-bool value makes the cast throw, which is
                    // caught and also gives false.
                    bSuccess = response != null && response.ContainsKey("success") ? (bool)response["success"] : false;
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log("Error in BaseMessageProcessorService.OnProcessMessage.", e);
                }
            }

            return bSuccess;
        }
    }
}
