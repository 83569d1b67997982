/*
 * A client-side handle for one HAL job. Each command method sends a text command naming the job's
 * ID through Service and returns that call's result. Connect starts a timer that polls the service
 * every 250 ms for new messages and a refreshed status, and Disconnect stops it. Poll, Connect and
 * Disconnect all lock the job object itself. Service must be set before any command or poll runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Brarito.Core;
using Brarito.HAL.Component.Model;

namespace Brarito.HAL.Client
{
    public delegate void HardwareJobEventHandler(HardwareJob job, DateTime timeStamp, string message);

    public delegate void HardwareJobStatusChangeHandler(HardwareJob job, HardwareJobStatus status);

    /// <summary>
    /// A job of the HAL service as last read from it. While connected, the job polls the service and raises
    /// EventRaised for each new message and StatusChanged when its status changes.
    /// </summary>
    public class HardwareJob
    {
        private const int PollInterval = 250;
        private Timer m_poll;
        /// <summary>
        /// How many of the job's messages have already been raised. The service returns the whole
        /// list each time, so only entries past this index are new; it is not reset on Disconnect,
        /// so reconnecting does not replay old messages.
        /// </summary>
        private int m_messagesSeen;

        public string ID { get; set; }
        public string ProgramName { get; set; }
        public string Label { get; set; }
        public HardwareJobStatus Status { get; set; }
        public HardwareJobPriority Priority { get; set; }
        public DateTime? StartTime { get; set; }
        public TimeSpan? ExecutionTime { get; set; }

        internal HardwareService Service { get; set; }

        public event HardwareJobEventHandler EventRaised;
        public event HardwareJobStatusChangeHandler StatusChanged;

        public HardwareCommandResult Push(object value)
        {
            var result = new HardwareCommandResult();
            // A string is pushed as one value; any other sequence is expanded so each item gets
            // its own push. For example, Push(new[] { 1, 2 }) sends two "stack push" commands.
            var values = value is IEnumerable && !(value is string) ? (IEnumerable)value : new[] { value };
            foreach (object item in values)
            {
                // Errors from every push are collected and the loop goes on after a failed push,
                // so the result fails if any single push failed.
                result.Errors.AddRange(Service.Execute(string.Format("stack push {0} value: {1}", ID, HardwareService.Quote(Convert.ToString(item))), out _).Errors);
            }
            return result;
        }

        public HardwareCommandResult GetStack(out Stack<string> stack)
        {
            string answer;
            HardwareCommandResult result = Service.Execute("stack show " + ID, out answer);
            // The stack is filled in the order of the service's list, so its top is the last
            // element of that list.
            stack = new Stack<string>(answer.ToObject<List<string>>() ?? new List<string>());
            return result;
        }

        public HardwareCommandResult ClearStack()
        {
            return Service.Execute("stack clear " + ID, out _);
        }

        public HardwareCommandResult GetResults(out ProgramResult[] results)
        {
            Stack<string> stack;
            HardwareCommandResult result = GetStack(out stack);
            var list = new List<ProgramResult>();
            foreach (string line in stack)
            {
                // Only lines starting with "RESULT|" become results; other stack entries are
                // skipped.
                if (line.StartsWith(ProgramResult.Prefix + "|"))
                    list.Insert(0, ProgramResult.Parse(line));
            }
            results = list.ToArray();
            return result;
        }

        public HardwareCommandResult GetErrors(out ErrorList errors)
        {
            string answer;
            HardwareCommandResult result = Service.Execute("job get-errors " + ID, out answer);
            // Read as a plain list: Mono's JavaScriptSerializer does not fill a type derived from List<T>.
            errors = new ErrorList();
            errors.AddRange(answer.ToObject<List<Error>>() ?? new List<Error>());
            return result;
        }

        public HardwareCommandResult SetLabel(string label)
        {
            // The local Label is changed before the command is sent, and it stays changed even if
            // the command fails.
            Label = label;
            return Service.Execute(string.Format("job set-label {0} label: {1}", ID, HardwareService.Quote(label)), out _);
        }

        public HardwareCommandResult Resume()
        {
            return Service.Execute("job resume " + ID, out _);
        }

        public HardwareCommandResult Suspend()
        {
            return Service.Execute("job suspend " + ID, out _);
        }

        public HardwareCommandResult Terminate()
        {
            return Service.Execute("job terminate " + ID, out _);
        }

        public HardwareCommandResult Trash()
        {
            return Service.Execute("job trash " + ID, out _);
        }

        public HardwareCommandResult Connect()
        {
            lock (this)
            {
                if (m_poll == null)
                    m_poll = new Timer(_ => Poll(), null, 0, PollInterval);
            }
            return new HardwareCommandResult();
        }

        public HardwareCommandResult Disconnect()
        {
            lock (this)
            {
                if (m_poll != null)
                    m_poll.Dispose();
                // Clearing the field lets Poll notice a callback that was already queued when the
                // timer was disposed.
                m_poll = null;
            }
            return new HardwareCommandResult();
        }

        private void Poll()
        {
            // A tick is skipped when another poll, Connect or Disconnect holds the lock, so polls
            // never overlap.
            if (!Monitor.TryEnter(this))
                return;
            try
            {
                if (m_poll == null)
                    return;
                string answer;
                if (!Service.Execute("job get-messages " + ID, out answer).Success)
                    return;
                List<string> messages = answer.ToObject<List<string>>() ?? new List<string>();
                // Example: with 3 messages seen and 5 returned, indexes 3 and 4 are raised and the
                // count ends at 5.
                for (; m_messagesSeen < messages.Count; m_messagesSeen++)
                {
                    // Each message is "time|text"; splitting into at most two parts keeps any '|'
                    // in the text.
                    string[] parts = messages[m_messagesSeen].Split(new[] { '|' }, 2);
                    // Handlers run on the timer's thread while the job is locked.
                    EventRaised?.Invoke(this, DateTime.Parse(parts[0]), parts[1]);
                }
                HardwareJob current;
                // The status before the refresh is kept so StatusChanged fires only when the
                // service reports a different one.
                HardwareJobStatus before = Status;
                if (Service.GetJob(ID, out current).Success)
                {
                    Status = current.Status;
                    ExecutionTime = current.ExecutionTime;
                    if (Status != before)
                        StatusChanged?.Invoke(this, Status);
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
