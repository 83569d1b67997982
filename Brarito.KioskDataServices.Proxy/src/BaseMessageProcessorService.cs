/*
 * Base for queue message processors that forward a message body to a remote proxy call. It exposes
 * the processor name, the message types it supports and optional hook delegates to the queue
 * service. The default ProcessMessage refuses to run in stand-alone mode. Otherwise it passes the
 * raw message bytes to the subclass's ProxyMethod and reports success only when the returned
 * dictionary holds a true "success" entry.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.KioskDataServices.Proxy
{
    internal abstract class BaseMessageProcessorService : IQueueMessageProcessorService
    {
        /// <summary>
        /// Takes the message body bytes and returns the parsed response dictionary.
        /// </summary>
        public delegate IDictionary<string, object> ProxyDelegate(byte[] payload);

        public string Name
        {
            get { return GetType().Name; }
        }

        public bool IsDefault
        {
            get { return false; }
        }

        public abstract ProxyDelegate ProxyMethod { get; }

        public abstract List<String> SupportedMessageTypes { get; }

        public virtual BeforeMessageProcessingDelegate BeforeMessageProcessing
        {
            get { return null; }
        }

        public virtual ProcessMessageDelegate ProcessMessage
        {
            get { return OnProcessMessage; }
        }

        public virtual MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully
        {
            get { return null; }
        }

        public virtual AfterMessageProcessedDelegate AfterMessageProcessed
        {
            get { return null; }
        }


        /// <summary>
        /// Response starts as an empty dictionary, so the stand-alone path never hands back null.
        /// If ProxyMethod throws, the exception is logged and false is returned with response left
        /// empty.
        /// </summary>
        private bool OnProcessMessage(IMessage message, out IDictionary<string, object> response)
        {
            response = new Dictionary<string, object>();

            var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();
            if (applicationState == null || applicationState.IsStandAlone)
            {
                LogHelper.Instance.Log("Unable to process message type " + message.Type + " because application is in stand alone mode");
                return false;
            }

            try
            {
                response = ProxyMethod.Invoke(message.Data);
                return response != null && response.ContainsKey("success") && (Boolean)response["success"];
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("Error in BaseMessageProcessorService.OnProcessMessage.", e);
            }
            return false;
        }
    }
}
