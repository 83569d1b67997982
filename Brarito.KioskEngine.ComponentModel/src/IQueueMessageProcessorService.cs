using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public delegate void BeforeMessageProcessingDelegate(IMessage message, out object clientData);

    /// <summary>
    /// Returns true when the message was handled and can leave the queue.
    /// </summary>
    public delegate bool ProcessMessageDelegate(IMessage message, out IDictionary<string, object> response);

    public delegate void MessageProcessedSuccessfullyDelegate(IMessage message, IDictionary<string, object> result, object clientData);

    public delegate void AfterMessageProcessedDelegate(IMessage message, object clientData);

    /// <summary>
    /// Handles the queued messages of the types it supports; a null delegate is skipped.
    /// </summary>
    public interface IQueueMessageProcessorService
    {
        string Name { get; }
        bool IsDefault { get; }
        List<string> SupportedMessageTypes { get; }
        BeforeMessageProcessingDelegate BeforeMessageProcessing { get; }
        ProcessMessageDelegate ProcessMessage { get; }
        MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully { get; }
        AfterMessageProcessedDelegate AfterMessageProcessed { get; }
    }
}
