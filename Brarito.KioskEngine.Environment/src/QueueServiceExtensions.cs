using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    public static class QueueServiceExtensions
    {
        /// <summary>
        /// Enqueues the message in place of the queued messages of its type; removed is how many were dropped.
        /// </summary>
        public static ErrorList EnqueueOnlyOne(this IQueueService queue, byte priority, string type, object data, out int removed)
        {
            int count = 0;
            ErrorList errors = queue.ForEach(m => count++, type);
            removed = count;
            errors.AddRange(queue.Dequeue(m => m.Type == type));
            errors.AddRange(queue.Enqueue(priority, type, data));
            return errors;
        }

        /// <summary>
        /// Queues a kiosk events payload for the kiosk services.
        /// </summary>
        public static ErrorList EnqueueKioskEvent(this IQueueService queue, object payload)
        {
            return queue.Enqueue(200, "KioskEvents", payload);
        }
    }
}
