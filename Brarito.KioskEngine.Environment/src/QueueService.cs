/*
 * Keeps a persistent message queue. The messages live in a list in memory, are loaded from
 * Queue.json when the service is built, and the whole list is rewritten to that file after every
 * change. Enqueue, Dequeue and the delete methods all go through Change. One background worker,
 * started by StartQueueWorker, repeatedly snapshots the list, orders it by priority and then by
 * ID, and passes each message to a registered processor. A message its processor handles is
 * deleted; any other message stays and is tried again on later passes. The worker waits the retry
 * interval only after a pass that handled nothing, and any change or new processor wakes it early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Newtonsoft.Json;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// A message queue kept in a JSON file in the data folder. Message data is the JSON text of the enqueued
    /// object. The worker thread hands the messages, highest priority first, to the processor that supports
    /// their type, else to the default processor; a message leaves the queue when its processor handled it.
    /// </summary>
    public class QueueService : IQueueService
    {
        /// <summary>
        /// How long the worker waits after a pass in which messages stayed in the queue.
        /// </summary>
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(30);

        private readonly string m_file;
        private readonly List<Message> m_messages;
        private readonly List<IQueueMessageProcessorService> m_processors = new List<IQueueMessageProcessorService>();
        private readonly AutoResetEvent m_wake = new AutoResetEvent(false);
        private Thread m_worker;
        private volatile bool m_stopping;

        public QueueService(string dataPath)
        {
            m_file = Path.Combine(dataPath, "Queue.json");
            // The file is read only here; after this, changes are written back to it but it is
            // never read again.
            m_messages = File.Exists(m_file) ? JsonConvert.DeserializeObject<List<Message>>(File.ReadAllText(m_file)) : new List<Message>();
        }

        public ErrorList Enqueue(byte priority, string type, object data)
        {
            // An ID is one more than the highest present, so removing the highest message lets its
            // ID be reused. With messages 1, 2 and 5 the next ID is 6; with an empty queue it is
            // 1.
            return Change(() => m_messages.Add(new Message
            {
                ID = m_messages.Count == 0 ? 1 : m_messages.Max(m => m.ID) + 1,
                Type = type,
                Data = Encoding.UTF8.GetBytes(data.ToJson()),
                Priority = priority,
                CreatedOn = DateTime.Now
            }));
        }

        public ErrorList Dequeue(Predicate<IMessage> predicate)
        {
            return Change(() => m_messages.RemoveAll(m => predicate(m)));
        }

        public ErrorList ForEach(Action<IMessage> action)
        {
            return ForEach(action, null);
        }

        /// <summary>
        /// Calls the action for each message of the type (of every type when type is null), in queue order.
        /// </summary>
        public ErrorList ForEach(Action<IMessage> action, string type)
        {
            var errors = new ErrorList();
            try
            {
                // The action runs over a copy, so it may enqueue or dequeue without changing the
                // list being walked. An exception from the action ends the loop and becomes error
                // QS001.
                foreach (var message in Snapshot().Where(m => type == null || m.Type == type))
                    action(message);
            }
            catch (Exception e)
            {
                errors.Add(Error.NewError("QS001", "Unable to read the message queue.", e));
            }
            return errors;
        }

        public ErrorList Clear()
        {
            return Change(() => m_messages.Clear());
        }

        public ErrorList DeleteMessage(int id)
        {
            return Change(() => m_messages.RemoveAll(m => m.ID == id));
        }

        public ErrorList DeleteMessageByType(string type)
        {
            return Change(() => m_messages.RemoveAll(m => m.Type == type));
        }

        public T GetObjectFromMessageData<T>(IMessage message)
        {
            // This reverses Enqueue's encoding: UTF-8 bytes back to JSON text, then from JSON text
            // to T.
            return Encoding.UTF8.GetString(message.Data).ToObject<T>();
        }

        public void StartQueueWorker()
        {
            lock (m_processors)
            {
                // Starting again while a worker exists does nothing.
                if (m_worker != null)
                    return;
                m_stopping = false;
                m_worker = new Thread(Work) { IsBackground = true, Name = "Queue worker" };
                m_worker.Start();
            }
        }

        public void StopQueueWorker()
        {
            Thread worker;
            lock (m_processors)
            {
                worker = m_worker;
                m_worker = null;
                // The flag is set and the field cleared under the same lock that Start uses, so a
                // later Start creates a fresh worker instead of seeing the one that is stopping.
                m_stopping = true;
            }
            // Wakes a worker that is waiting out the retry interval, so it sees m_stopping at
            // once.
            m_wake.Set();
            // The join is skipped when the worker thread stops the queue itself, because that
            // thread would otherwise wait on itself forever.
            if (worker != null && worker != Thread.CurrentThread)
                worker.Join();
        }

        public bool IsWorkerStarted()
        {
            return m_worker != null;
        }

        public void RegisterMessageProcessorService(IQueueMessageProcessorService processor)
        {
            lock (m_processors)
            {
                if (!m_processors.Contains(processor))
                    m_processors.Add(processor);
            }
            // Wakes the worker so that messages which had no processor are tried now rather than
            // after the retry interval.
            m_wake.Set();
        }

        public void UnRegisterMessageProcessorService(IQueueMessageProcessorService processor)
        {
            lock (m_processors)
            {
                m_processors.Remove(processor);
            }
        }

        private List<Message> Snapshot()
        {
            lock (m_messages)
            {
                return m_messages.ToList();
            }
        }

        private ErrorList Change(Action change)
        {
            var errors = new ErrorList();
            try
            {
                // The change and the file write happen under one lock, so the file always holds
                // the whole list as it stood after a change. If the write throws, the error is
                // QS002, while the in-memory change has already been made.
                lock (m_messages)
                {
                    change();
                    Directory.CreateDirectory(Path.GetDirectoryName(m_file));
                    File.WriteAllText(m_file, JsonConvert.SerializeObject(m_messages));
                }
                // The event is auto-reset and keeps one pending signal, so a worker busy in a pass
                // makes one more pass instead of sleeping.
                m_wake.Set();
            }
            catch (Exception e)
            {
                errors.Add(Error.NewError("QS002", "Unable to change the message queue.", e));
            }
            return errors;
        }

        private void Work()
        {
            while (!m_stopping)
            {
                bool processed = false;
                // Higher priority runs first, and within a priority the lower ID runs first. For
                // example, priority 5 with IDs 7 and 3 runs before priority 1 with ID 1, in the
                // order 3, 7, 1.
                foreach (var message in Snapshot().OrderByDescending(m => m.Priority).ThenBy(m => m.ID))
                {
                    if (m_stopping)
                        return;
                    processed |= Process(message);
                }
                // Only a pass that handled nothing waits. After any success the worker takes a
                // fresh snapshot at once, which picks up messages added meanwhile.
                if (!processed)
                    m_wake.WaitOne(RetryInterval);
            }
        }

        private bool Process(Message message)
        {
            IQueueMessageProcessorService processor;
            lock (m_processors)
            {
                // A processor that lists the type in SupportedMessageTypes wins, in registration
                // order; failing that, the first default processor is used. With neither, or with
                // no ProcessMessage, the message stays queued.
                processor = m_processors.FirstOrDefault(p => p.SupportedMessageTypes?.Contains(message.Type) == true)
                    ?? m_processors.FirstOrDefault(p => p.IsDefault);
            }
            if (processor?.ProcessMessage == null)
                return false;

            object clientData = null;
            bool handled = false;
            try
            {
                // The clientData returned by BeforeMessageProcessing is passed on to the later
                // callbacks.
                processor.BeforeMessageProcessing?.Invoke(message, out clientData);
                handled = processor.ProcessMessage(message, out var response);
                if (handled)
                {
                    // The message is deleted before the success callback runs, so that callback
                    // already sees a queue without it.
                    DeleteMessage(message.ID);
                    processor.MessageProcessedSuccessfully?.Invoke(message, response, clientData);
                }
                processor.AfterMessageProcessed?.Invoke(message, clientData);
            }
            catch (Exception e)
            {
                // An exception from any callback is logged. The message counts as handled only if
                // ProcessMessage had already returned true, and in that case it has already been
                // deleted.
                LogHelper.Instance.Log($"The processor {processor.Name} failed on queue message {message.ID} ({message.Type}).", e);
            }
            return handled;
        }
    }
}
