/*
 * Exposes the message queue service to Lua for counting messages per type, starting and stopping
 * the worker, clearing, listing, dequeuing by a Lua predicate and deleting by id or type. Each
 * function looks up IQueueService on every call and returns null, false, an empty table or nothing
 * when it isn't registered. Service calls that report an ErrorList are turned by BuildResultTable
 * into a Lua table with a success flag and a 1-based list of error tables, and messages become
 * tables through CreateMessageTable.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;

namespace Brarito.KioskEngine.Kernel
{
    internal static class QueueFunctions
    {
        /// <summary>
        /// Gets a dictionary of counts for all messages, grouped by type.
        /// </summary>
        [KernelFunction(Name = "kernel.queuecounts")]
        internal static LuaTable GetQueueCounts()
        {
            // Errors from walking the queue are dropped here; only the type-to-count table reaches
            // Lua.
            ErrorList errorList;
            return QueueFunctions.InnerQueueCounts(out errorList);
        }

        /// <summary>
        /// Gets a dictionary of counts for all messages, grouped by type.
        /// </summary>
        [KernelFunction(Name = "kernel.queuecounts2")]
        internal static LuaTable GetQueueCounts2()
        {
            ErrorList errorList;
            LuaTable innerQueueCounts = QueueFunctions.InnerQueueCounts(out errorList);
            // The returned table holds success, errors and counts, so a script can tell an empty
            // queue from a failed walk.
            LuaTable buildResultTable = QueueFunctions.BuildResultTable(errorList);
            buildResultTable["counts"] = (object)innerQueueCounts;
            return buildResultTable;
        }

        /// <summary>
        /// Shuts the queue worker down.
        /// </summary>
        [KernelFunction(Name = "kernel.queuestopworker")]
        internal static void StopQueueWorker()
        {
            // Without a queue service this does nothing.
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            if (queueService == null)
                return;
            queueService.StopQueueWorker();
        }

        /// <summary>
        /// Starts the queue worker.
        /// </summary>
        [KernelFunction(Name = "kernel.queuestartworker")]
        internal static void StartQueueWorker()
        {
            // Without a queue service this does nothing.
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            if (queueService == null)
                return;
            queueService.StartQueueWorker();
        }

        /// <summary>
        /// Clears the messages in the queue.
        /// </summary>
        [KernelFunction(Name = "kernel.queueclear")]
        internal static LuaTable ClearQueue()
        {
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            // Returns the result of Clear as a success/errors table, or null when no queue service
            // is registered.
            return queueService == null ? (LuaTable) null : BuildResultTable(queueService.Clear());
        }

        ///<summary>
        /// Gets all the messages.
        ///</summary>
        [KernelFunction(Name = "kernel.queuegetallmessages")]
        internal static LuaTable GetAllMessages()
        {
            LuaTable table = new LuaTable(KernelService.Instance.LuaRuntime);
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            if (queueService == null)
                return table;
            // The closure below advances index once per message, so messages land at keys 1, 2, 3
            // in the order ForEach visits them.
            int index = 1;
            LuaTable resultTable = BuildResultTable(queueService.ForEach(delegate(IMessage m)
            {
                LuaTable table1 = table;
                int key = index;
                index = key + 1;
                table1[key] = CreateMessageTable(m);
            }));
            resultTable["messages"] = table;
            // Lua receives the message list itself, which is empty when there is no queue service
            // or no messages.
            return table;
        }

        ///<summary>
        /// Gets all the messages.
        ///</summary>
        [KernelFunction(Name = "kernel.queuegetmessages")]
        internal static LuaTable GetMessagesByType(string type)
        {
            LuaTable table = new LuaTable(KernelService.Instance.LuaRuntime);
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            if (queueService == null)
                return table;
            // Uses the same numbering as GetAllMessages, and the type argument is handed to
            // ForEach to limit which messages are visited.
            int index = 1;
            LuaTable resultTable = BuildResultTable(queueService.ForEach(delegate(IMessage m)
            {
                LuaTable table1 = table;
                int key = index;
                index = key + 1;
                table1[key] = CreateMessageTable(m);
            }, type));
            resultTable["messages"] = table;
            return table;
        }

        ///<summary>
        /// Dequeues a matching message.
        ///</summary>
        [KernelFunction(Name = "kernel.queuedequeue")]
        internal static LuaTable Dequeue(LuaFunction predicate)
        {
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            if (queueService == null)
                return (LuaTable) null;
            // Whatever Dequeue reports comes back as a success/errors table; the removed message
            // itself isn't returned.
            return BuildResultTable(queueService.Dequeue((Predicate<IMessage>) (m =>
            {
                // With no predicate, no message matches.
                if (predicate == null)
                    return false;
                var objArray = predicate.Call(CreateMessageTable(m));
                // A message matches only when the Lua function's first return value is true. No
                // return value, or nil, means no match, and a non-boolean value fails the cast and
                // throws.
                return objArray != null && objArray.Count > 0 && objArray[0] != null && (bool) objArray[0];
            })));
        }

        ///<summary>
        /// Determines if the worker is running.
        ///</summary>
        [KernelFunction(Name = "kernel.queueisworkerstarted")]
        internal static bool IsWorkerStarted()
        {
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            // Returns false both when the worker isn't running and when no queue service is
            // registered.
            return queueService != null && queueService.IsWorkerStarted();
        }

        ///<summary>
        /// Deletes a message by id.
        ///</summary>
        [KernelFunction(Name = "kernel.queuedeletemessage")]
        internal static LuaTable DeleteMessage(int id)
        {
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            // Returns the service's ErrorList as a success/errors table, or null when no queue
            // service is registered.
            return queueService == null ? (LuaTable) null : BuildResultTable(queueService.DeleteMessage(id));
        }

        ///<summary>
        /// Deletes messages by type.
        ///</summary>
        [KernelFunction(Name = "kernel.queuedeletemessagesbytype")]
        internal static LuaTable DeleteMessageByType(string type)
        {
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            // Same shape as DeleteMessage, but every message of the given type is targeted.
            return queueService == null ? (LuaTable) null : BuildResultTable(queueService.DeleteMessageByType(type));
        }

        /// <summary>
        /// errors starts as an empty list, so callers get a non-null list even when no service is
        /// registered. Messages of types "a", "a" and "b" produce a=2 and b=1.
        /// </summary>
        private static LuaTable InnerQueueCounts(out ErrorList errors)
        {
            errors = new ErrorList();
            LuaTable table = new LuaTable(KernelService.Instance.LuaRuntime);
            IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
            if (queueService == null)
                return table;
            var counts = new System.Collections.Generic.Dictionary<string, int>();
            errors = queueService.ForEach(delegate(IMessage m)
            {
                if (counts.ContainsKey(m.Type))
                {
                    var dictionary = counts;
                    var tableField = m.Type;
                    var num = dictionary[tableField] + 1;
                    dictionary[tableField] = num;
                }
                else
                    counts[m.Type] = 1;
            });
            // Copies the counts into a Lua table keyed by type name.
            foreach (System.Collections.Generic.KeyValuePair<string, int> keyValuePair in counts)
                table[keyValuePair.Key] = keyValuePair.Value;
            return table;
        }

        private static LuaTable CreateMessageTable(IMessage message)
        {
            // created_on is fourteen digits on a 24-hour clock with no separators, so it sorts as
            // text in time order.
            return new LuaTable(KernelService.Instance.LuaRuntime)
            {
                ["id"] = message.ID,
                ["data"] = message.Data,
                ["type"] = message.Type,
                ["priority"] = message.Priority,
                ["created_on"] = message.CreatedOn.ToString("yyyyMMddHHmmss")
            };
        }

        /// <summary>
        /// success is true when the list holds no error. The errors table is always present: empty
        /// on success, otherwise one code/description/details table per error at keys 1, 2, 3.
        /// </summary>
        private static LuaTable BuildResultTable(ErrorList errors)
        {
            LuaTable table = new LuaTable(KernelService.Instance.LuaRuntime);
            table["success"] = !errors.ContainsError();
            LuaTable table1 = new LuaTable(KernelService.Instance.LuaRuntime);
            table["errors"] = table1;
            if (!errors.ContainsError())
                return table;
            int key = 1;
            foreach (ComponentModel.Error error in (System.Collections.Generic.List<ComponentModel.Error>) errors)
            {
                LuaTable table2 = new LuaTable(KernelService.Instance.LuaRuntime);
                table2["code"] = error.Code;
                table2["description"] = error.Description;
                table2["details"] = error.Details;
                table1[key++] = table2;
            }
            return table;
        }

        private static LuaTable BuildCountsTable(System.Collections.Generic.Dictionary<string, int> counts)
        {
            return new LuaTable(KernelService.Instance.LuaRuntime)
            {
                ["movie_rental_count"] = counts["movie_rental_count"],
                ["movie_purchase_count"] = counts["movie_purchase_count"],
                ["game_rental_count"] = counts["game_rental_count"],
                ["game_purchase_count"] = counts["game_purchase_count"],
                ["total_count"] = counts["movie_rental_count"] + counts["movie_purchase_count"] + counts["game_rental_count"] + counts["game_purchase_count"]
            };
        }
    }
}
