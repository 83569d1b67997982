/*
 * Gives queue message processors a shared pipeline: ProcessMessage routes each message to
 * OnProcessMessage, which refuses work when no application state is registered or the kiosk is
 * stand-alone. Otherwise it hands the raw payload to the subclass's ProxyMethod and turns the
 * dictionary reply into a success flag. Subclasses supply only ProxyMethod and
 * SupportedMessageTypes, and the other pipeline hooks return null.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using System.Collections.Generic;

namespace Brarito.Rental.Services.KioskClientService
{
    /// <summary>
    /// Base implementation for MessageProcessor Service.
    /// </summary>
    public abstract class BaseMessageProcessorService : IQueueMessageProcessorService
    {
        /// <summary>
        /// Reports the runtime type name, so each subclass gets its own name without overriding
        /// this property.
        /// </summary>
        public string Name
        {
            get { return GetType().Name; }
        }

        public bool IsDefault
        {
            get { return false; }
        }

        public virtual BeforeMessageProcessingDelegate BeforeMessageProcessing { get { return null; } }

        public virtual ProcessMessageDelegate ProcessMessage {get { return OnProcessMessage; } }

        public virtual MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully { get { return null; } }

        public virtual AfterMessageProcessedDelegate AfterMessageProcessed { get { return null; } }
       
        private bool OnProcessMessage(IMessage message, out IDictionary<string, object> response)
        {
            response = new Dictionary<string, object>();

            var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();

            // if we have no kiosk host or we are stand alone, we are done
            if (applicationState == null || applicationState.IsStandAlone)
            {
                LogHelper.Instance.Log("Unable to process message type " + message.Type + " because application is in stand alone mode");
                return false;
            }

            try
            {
                response = ProxyMethod(message.Data);
                // Success needs a non-null reply that holds a "success" key, and a reply without
                // that key counts as failure. The value is cast to bool, so a non-bool value
                // throws and is caught below as a failure.
                return response == null || !response.ContainsKey("success") ? false : (bool)response["success"];
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance.Log("Error in BaseMessageProcessorService.OnProcessMessage.", ex);
                return false;
            }
        }

        public abstract ProxyDelegate ProxyMethod { get; }

        public abstract List<string> SupportedMessageTypes { get; }

        public delegate IDictionary<string, object> ProxyDelegate(byte[] payload);
    }
}
