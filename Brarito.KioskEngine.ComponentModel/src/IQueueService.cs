/*
 * Declares the queue operations, most of which report through an ErrorList. Messages go in with a
 * priority, a type and a data object, and come out by predicate, id or type.
 * GetObjectFromMessageData reads a message's payload back as T.
 */
using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A persistent message queue whose worker hands messages to the registered processors.
    /// </summary>
    public interface IQueueService
    {
        ErrorList Enqueue(byte priority, string type, object data);
        ErrorList Dequeue(Predicate<IMessage> predicate);
        ErrorList ForEach(Action<IMessage> action);
        /// <summary>
        /// Visits only the messages of that type.
        /// </summary>
        ErrorList ForEach(Action<IMessage> action, string type);
        ErrorList Clear();
        ErrorList DeleteMessage(int id);
        ErrorList DeleteMessageByType(string type);
        T GetObjectFromMessageData<T>(IMessage message);
        void StartQueueWorker();
        void StopQueueWorker();
        bool IsWorkerStarted();
        void RegisterMessageProcessorService(IQueueMessageProcessorService processor);
        void UnRegisterMessageProcessorService(IQueueMessageProcessorService processor);
    }
}
