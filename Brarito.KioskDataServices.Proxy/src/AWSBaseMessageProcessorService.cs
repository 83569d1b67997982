/*
 * Rewrites a queued message's JSON body into another shape just for processing, then restores the
 * original bytes. Before processing, the original bytes are saved as client data and the body is
 * deserialized into S with the registered serializer. A new D is filled by the subclass's
 * CopyFields and serialized back into the message with ISO dates. After processing, the saved
 * bytes are put back.
 */
using System.Text;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskDataServices.Proxy
{
    internal abstract class AWSBaseMessageProcessorService<S, D> : BaseMessageProcessorService where S : class where D : class, new()
    {
        /// <summary>
        /// ISO date handling makes DateTime fields in D serialize as ISO 8601 strings in the
        /// forwarded body.
        /// </summary>
        private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat
        };

        public override BeforeMessageProcessingDelegate BeforeMessageProcessing
        {
            get { return OnBeforeMessageProcessing; }
        }

        public override AfterMessageProcessedDelegate AfterMessageProcessed
        {
            get { return OnAfterMessageProcessed; }
        }

        /// <summary>
        /// Subclasses map each needed field from the deserialized source onto the freshly
        /// constructed destination, which is what gets forwarded.
        /// </summary>
        protected abstract void CopyFields(D destination, S source);

        private void OnBeforeMessageProcessing(IMessage message, out object clientData)
        {
            clientData = message.Data;

            var deserializer = JavaScriptConverterRegistry.Instance.GetSerializer();
            // The body is decoded as UTF-8, so non-ASCII characters in the queued payload
            // survive the round trip.
            var source = deserializer.Deserialize<S>(Encoding.UTF8.GetString(message.Data));
            var destination = new D();

            CopyFields(destination, source);

            message.Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(destination, serializerSettings));
        }

        private static void OnAfterMessageProcessed(IMessage message, object clientData)
        {
            message.Data = clientData as byte[];
        }
    }
}
