/*
 * Handles the service's job, stack, program and config commands over IPC. Handlers read their
 * arguments from the command's parameter words through the CommandParameters extensions. When a
 * handler needs a job, it looks the job up by the first parameter, and it turns the scheduler's
 * HAL errors into IPC errors on the command context. Job status changes are made by setting a
 * job's status directly, each only from the states its handler checks. The config commands read
 * and write ControllerConfiguration properties by reflection and fall back to the shared
 * HalProgram.State for any other name.
 */
using System;
using System.Linq;
using System.Reflection;
using Brarito.Core;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Script.Framework;
using Brarito.IPC.Framework;
using Constants = Brarito.HAL.Service.Framework.Constants;
using HalErrorList = Brarito.HAL.Core.ErrorList;
using IpcError = Brarito.IPC.Framework.Error;

namespace Brarito.HAL.Service
{
    internal static class CommandParameters
    {
        /// <summary>
        /// The word after a keyword ("name:" ...); the command parser has taken off its quotes.
        /// </summary>
        public static string Value(this CommandContext context, string keyword)
        {
            // The keyword must match a whole parameter, ignoring case. With parameters name:,
            // vend, label: the call for name: gives vend, and the call for label: gives null
            // because nothing follows it.
            int index = Array.FindIndex(context.Parameters, p => string.Equals(p, keyword, StringComparison.OrdinalIgnoreCase));
            return index < 0 || index + 1 >= context.Parameters.Length ? null : context.Parameters[index + 1];
        }

        /// <summary>
        /// The job named by the first parameter; an error in the context when there is none.
        /// </summary>
        public static Job Job(this CommandContext context)
        {
            // With no parameters, or with a name the scheduler does not know, the command gets
            // S003 with all its parameters in the details, and callers get null.
            Job job = context.Parameters.Length > 0 ? Scheduler.Instance.GetJob(context.Parameters[0]) : null;
            if (job == null)
                context.Errors.Add(new IpcError { Code = "S003", Description = "There is no such job.", Details = string.Join(" ", context.Parameters) });
            return job;
        }

        public static void Add(this CommandContext context, HalErrorList errors)
        {
            // Each HAL error is copied field by field, the warning flag included.
            context.Errors.AddRange(errors.Select(e => new IpcError { Code = e.Code, Description = e.Description, Details = e.Details, IsWarning = e.IsWarning }));
        }
    }

    [Command("job")]
    internal class JobCommand
    {
        [CommandForm(Name = Constants.JobCommand.ScheduleForm)]
        private static string Schedule(CommandContext context)
        {
            var errors = new HalErrorList();
            Job job = Scheduler.Instance.Schedule(context.Value(Constants.ParameterNames.Name), errors);
            // Scheduling errors are copied before the null check, so they reach the client whether
            // or not a job was made.
            context.Add(errors);
            if (job == null)
                return null;
            // A label that is left out is set to null, and an absent or unknown priority falls
            // back to Normal.
            job.Label = context.Value(Constants.ParameterNames.Label);
            job.Priority = Enum<ProgramPriority>.ParseIgnoringCase(context.Value(Constants.ParameterNames.Priority), ProgramPriority.Normal);
            DateTime start;
            // The start time is parsed with the current culture and is set only when it parses.
            if (DateTime.TryParse(context.Value(Constants.ParameterNames.StartTime), out start))
                job.StartTime = start;
            return job.ToInfo().ToJson();
        }

        [CommandForm(Name = Constants.JobCommand.GetForm)]
        private static string Get(CommandContext context)
        {
            return context.Job()?.ToInfo().ToJson();
        }

        [CommandForm(Name = Constants.JobCommand.ListForm)]
        private static string List(CommandContext context)
        {
            return Scheduler.Instance.Jobs.Select(j => j.ToInfo()).ToList().ToJson();
        }

        [CommandForm(Name = Constants.JobCommand.ResumeForm)]
        private static void Resume(CommandContext context)
        {
            Job job = context.Job();
            // Only a suspended job resumes, to Pending; any other status is left alone.
            if (job != null && job.Status == ExecutionContextStatus.Suspended)
                job.Status = ExecutionContextStatus.Pending;
        }

        [CommandForm(Name = Constants.JobCommand.SuspendForm)]
        private static void Suspend(CommandContext context)
        {
            Job job = context.Job();
            // Only a pending job can be suspended, so a running job keeps running.
            if (job != null && job.Status == ExecutionContextStatus.Pending)
                job.Status = ExecutionContextStatus.Suspended;
        }

        [CommandForm(Name = Constants.JobCommand.ResumeAllForm)]
        private static void ResumeAll(CommandContext context)
        {
            // The matching jobs are listed before their status changes.
            Scheduler.Instance.Jobs.Where(j => j.Status == ExecutionContextStatus.Suspended).ToList().ForEach(j => j.Status = ExecutionContextStatus.Pending);
        }

        [CommandForm(Name = Constants.JobCommand.SuspendAllForm)]
        private static void SuspendAll(CommandContext context)
        {
            Scheduler.Instance.Jobs.Where(j => j.Status == ExecutionContextStatus.Pending).ToList().ForEach(j => j.Status = ExecutionContextStatus.Suspended);
        }

        [CommandForm(Name = Constants.JobCommand.TerminateForm)]
        private static void Terminate(CommandContext context)
        {
            Job job = context.Job();
            // Any job not yet Completed or Errored becomes Stopped, whatever its current status.
            if (job != null && job.Status != ExecutionContextStatus.Completed && job.Status != ExecutionContextStatus.Errored)
                job.Status = ExecutionContextStatus.Stopped;
        }

        [CommandForm(Name = Constants.JobCommand.TrashForm)]
        private static void Trash(CommandContext context)
        {
            Job job = context.Job();
            if (job != null)
            {
                // A running job is marked Garbage before the scheduler trashes it.
                if (job.Status == ExecutionContextStatus.Running)
                    job.Status = ExecutionContextStatus.Garbage;
                Scheduler.Instance.Trash(job);
            }
        }

        [CommandForm(Name = Constants.JobCommand.SetLabelForm)]
        private static void SetLabel(CommandContext context)
        {
            Job job = context.Job();
            if (job != null)
                job.Label = context.Value(Constants.ParameterNames.Label);
        }

        [CommandForm(Name = Constants.JobCommand.GetErrorsForm)]
        private static string GetErrors(CommandContext context)
        {
            return context.Job()?.Errors.ToJson();
        }

        [CommandForm(Name = Constants.JobCommand.GetMessagesForm)]
        private static string GetMessages(CommandContext context)
        {
            return context.Job()?.Messages.ToList().ToJson();
        }

        [CommandForm(Name = Constants.JobCommand.SchedulerStatusForm)]
        private static string SchedulerStatus(CommandContext context)
        {
            return Scheduler.Instance.Status;
        }

        [CommandForm(Name = Constants.JobCommand.ExecuteImmediateForm)]
        private static string ExecuteImmediate(CommandContext context)
        {
            Job job = Scheduler.Instance.ExecuteImmediate(context.Value(Constants.ParameterNames.Statement));
            // The job's errors are copied into the reply, and its info is returned either way.
            context.Add(job.Errors);
            return job.ToInfo().ToJson();
        }
    }

    [Command("stack")]
    internal class StackCommand
    {
        [CommandForm(Name = Constants.StackCommand.PushForm)]
        private static void Push(CommandContext context)
        {
            // Pushes the value: word on top of the named job's stack. Nothing is pushed when the
            // job is unknown.
            context.Job()?.Context.PushTop(context.Value(Constants.ParameterNames.Value));
        }

        /// <summary>
        /// The stack from the bottom to the top.
        /// </summary>
        [CommandForm(Name = Constants.StackCommand.ShowForm)]
        private static string Show(CommandContext context)
        {
            return context.Job()?.Context.Stack.ToList().ToJson();
        }

        [CommandForm(Name = Constants.StackCommand.ClearForm)]
        private static void Clear(CommandContext context)
        {
            // Clears every value on the stack, arguments and results alike.
            context.Job()?.Context.Stack.Clear();
        }
    }

    [Command("program")]
    internal class ProgramCommand
    {
        [CommandForm(Name = Constants.ProgramCommand.CompileForm)]
        private static void Compile(CommandContext context)
        {
            // Compiles the program found at path: under name:, and the compiler's errors go back
            // to the client.
            context.Add(Scheduler.Instance.Compile(context.Value(Constants.ParameterNames.Path), context.Value(Constants.ParameterNames.Name)));
        }

        [CommandForm(Name = Constants.ProgramCommand.ListForm)]
        private static string List(CommandContext context)
        {
            return Scheduler.Instance.Programs.ToList().ToJson();
        }
    }

    [Command("config")]
    internal class ConfigurationCommand
    {
        /// <summary>
        /// "config get controller" gives the machine's layout; "config get name: X" the controller setting X, or the
        /// value the service keeps under X (set by "config set" or a program).
        /// </summary>
        [CommandForm(Name = Constants.ConfigurationCommand.GetForm)]
        private static string Get(CommandContext context)
        {
            // The controller keyword must be the first parameter, compared exactly, to get the
            // layout.
            if (context.Parameters.FirstOrDefault() == Constants.ConfigurationCommand.ControllerConfiguration)
                return MachineLayout().ToJson();
            string name = context.Value(Constants.ParameterNames.Name);
            // GetProperty matches the name with its case, so a public property is found only when
            // spelled exactly, while the State lookup ignores case.
            PropertyInfo property = typeof(ControllerConfiguration).GetProperty(name ?? string.Empty);
            string value;
            if (property != null)
                return property.GetValue(ControllerConfiguration.Instance)?.ToString();
            if (HalProgram.State.TryGetValue(name ?? string.Empty, out value))
                return value;
            // A name found in neither place gives S004 and no value.
            context.Errors.Add(new IpcError { Code = "S004", Description = "There is no setting named " + name + "." });
            return null;
        }

        /// <summary>
        /// "config set name: X value: V" sets the controller setting X, or keeps V under X.
        /// </summary>
        [CommandForm(Name = Constants.ConfigurationCommand.SetForm)]
        private static void Set(CommandContext context)
        {
            string name = context.Value(Constants.ParameterNames.Name) ?? string.Empty, value = context.Value(Constants.ParameterNames.Value);
            PropertyInfo property = typeof(ControllerConfiguration).GetProperty(name);
            // A writable property gets the text converted to its type. Any other name is stored as
            // text in State.
            if (property != null && property.CanWrite)
                property.SetValue(ControllerConfiguration.Instance, ConversionHelper.ChangeType(value, property.PropertyType));
            else
                HalProgram.State[name] = value;
        }

        private static object MachineLayout()
        {
            // Only storage decks count, so QLM decks are left out of the layout.
            var decks = DecksManager.Instance.Decks.Where(d => !d.IsQlmDeck).ToList();
            // ExcludedSlots lists every slot number from 1 to a deck's slot count that the deck
            // reports as excluded; for example, excluded slot 5 on deck 2 gives Deck 2, Slot 5.
            // The Max calls need at least one storage deck.
            return new
            {
                MaxDeck = decks.Max(d => d.Number),
                MaxSlot = decks.Max(d => d.NumberOfSlots),
                ExcludedSlots = decks.SelectMany(d => Enumerable.Range(1, d.NumberOfSlots).Where(d.IsExcluded).Select(s => new { Deck = d.Number, Slot = s })).ToList(),
                VMZConfigured = VMZ.Instance.LastIndex >= 0
            };
        }
    }
}
