/*
 * Carries the state of one run: the parsed instructions, a fresh execution context and error list,
 * the status, priority and timing. The scheduler fills these in, and ToInfo reduces them to a
 * plain object for reporting.
 */
using System;
using System.Collections.Generic;
using Brarito.HAL.Core;
using Brarito.HAL.Script.Framework;

namespace Brarito.HAL.Service
{
    /// <summary>
    /// One run of a program: its own stack (the execution context), errors and messages.
    /// </summary>
    public class Job
    {
        /// <summary>
        /// 32 hex digits with no hyphens ("N" format); GetJob matches this text exactly.
        /// </summary>
        public string ID { get; } = Guid.NewGuid().ToString("N");
        public string ProgramName { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// New jobs start Suspended, and the scheduler's loop picks only Pending ones.
        /// </summary>
        public ExecutionContextStatus Status { get; set; } = ExecutionContextStatus.Suspended;
        public ProgramPriority Priority { get; set; } = ProgramPriority.Normal;
        public DateTime? StartTime { get; set; }
        public TimeSpan? ExecutionTime { get; set; }
        public List<Instruction> Program { get; set; }
        public ExecutionContext Context { get; } = new ExecutionContext();
        public ErrorList Errors { get; } = new ErrorList();

        /// <summary>
        /// "time|message" lines, oldest first.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        public object ToInfo()
        {
            // Enums become their names and ExecutionTime its TimeSpan text, e.g. 00:01:30 for
            // ninety seconds; a missing time stays null.
            return new
            {
                ID,
                ProgramName,
                Label,
                Status = Status.ToString(),
                Priority = Priority.ToString(),
                StartTime,
                ExecutionTime = ExecutionTime?.ToString()
            };
        }
    }
}
