/*
 * Base class for queue message processors. A subclass must supply the name, the default flag, the
 * supported message types and the processing delegate. The before, success and after hooks return
 * null unless they are overridden.
 */
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A queue message processor whose hooks are all off until a subclass overrides them.
    /// </summary>
    public abstract class BaseQueueMessageProcessorService : IQueueMessageProcessorService
    {
        public abstract string Name { get; }

        public abstract bool IsDefault { get; }

        public abstract List<string> SupportedMessageTypes { get; }

        public virtual BeforeMessageProcessingDelegate BeforeMessageProcessing
        {
            get { return null; }
        }

        /// <summary>
        /// The only delegate a subclass must provide.
        /// </summary>
        public abstract ProcessMessageDelegate ProcessMessage { get; }

        public virtual MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully
        {
            get { return null; }
        }

        public virtual AfterMessageProcessedDelegate AfterMessageProcessed
        {
            get { return null; }
        }
    }
}
