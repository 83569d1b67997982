/*
 * Groups the string tokens of a text command vocabulary into nested static classes: one per
 * command family (configuration, debug, job, program, stack, symbol, video), plus parameter names,
 * symbol names and one macro name. The classes hold only const strings, with no logic or state, so
 * nothing depends on call order. Because they are const, each value is compiled into every
 * assembly that references it, so changing a literal means rebuilding those callers too.
 */
using System;

namespace Brarito.HAL.Service.Framework
{
    public static class Constants
    {
        /// <summary>
        /// This group mixes verbs such as get, set and load with nouns such as camera, barcode and
        /// controller.
        /// </summary>
        public static class ConfigurationCommand
        {
            /// <summary>
            /// The same "get" literal also appears in JobCommand, ProgramCommand and VideoCommand,
            /// so only the enclosing class tells the families apart, not the value.
            /// </summary>
            public const String GetForm = "get";
            public const String SetForm = "set";
            public const String LoadForm = "load";
            public const String CameraConfiguration = "camera";
            public const String BarcodeConfiguration = "barcode";
            public const String GetInventoryStateForm = "get-inventory-state";
            public const String SetInventoryStateForm = "set-inventory-state";
            public const String ControllerConfiguration = "controller";
        }

        /// <summary>
        /// Multi-word forms are lowercase with hyphens between words, e.g. step-over.
        /// </summary>
        public static class DebugCommand
        {
            public const String SetForm = "set";
            public const String TraceForm = "trace";
            public const String BreakForm = "break";
            public const String ContinueForm = "continue";
            public const String StepOverForm = "step-over";
            public const String StepIntoForm = "step-into";
            public const String AddBreakpointForm = "add-breakpoint";
            public const String GetBreakpointsForm = "get-breakpoints";
            public const String RemoveBreakpointForm = "remove-breakpoint";
            public const String ClearBreakpointsForm = "clear-breakpoints";
        }

        /// <summary>
        /// This is the largest family, with 22 forms, including paired ones such as suspend/resume
        /// and suspend-all/resume-all.
        /// </summary>
        public static class JobCommand
        {
            /// <summary>
            /// "get" is also the leading text of get-errors and get-messages, so a prefix test on
            /// "get" would match those forms as well.
            /// </summary>
            public const String GetForm = "get";
            public const String ListForm = "list";
            public const String PendForm = "pend";
            public const String TrashForm = "trash";
            public const String ResumeForm = "resume";
            public const String SuspendForm = "suspend";
            public const String ConnectForm = "connect";
            public const String SetLabelForm = "set-label";
            public const String ScheduleForm = "schedule";
            public const String ResumeAllForm = "resume-all";
            public const String TerminateForm = "terminate";
            public const String GetErrorsForm = "get-errors";
            public const String DisconnectForm = "disconnect";
            public const String SuspendAllForm = "suspend-all";
            public const String SetPriorityForm = "set-priority";
            public const String GetMessagesForm = "get-messages";
            public const String SetStartTimeForm = "set-start-time";
            public const String CollectGarbageForm = "collect-garbage";
            public const String SchedulerStatusForm = "scheduler-status";
            public const String ExecuteImmediateForm = "execute-immediate";
            public const String WaitForCompletionForm = "wait-for-completion";
            /// <summary>
            /// ExecuteImmediateForm is a prefix of this value, so only a whole-token comparison
            /// keeps the two apart.
            /// </summary>
            public const String ExecuteImmediateBase64Form = "execute-immediate-base64";
        }

        public static class Macros
        {
            /// <summary>
            /// Unlike the other literals, this one is PascalCase and has no hyphen or colon.
            /// </summary>
            public const String RunningPath = "RunningPath";
        }

        /// <summary>
        /// Every value here ends with a colon that is part of the literal itself, e.g. Priority is
        /// the nine characters "priority:".
        /// </summary>
        public static class ParameterNames
        {
            public const String End = "end:";
            public const String Name = "name:";
            public const String Path = "path:";
            public const String Data = "data:";
            public const String Line = "line:";
            public const String Label = "label:";
            public const String Value = "value:";
            public const String Script = "script:";
            public const String Enabled = "enabled:";
            public const String Priority = "priority:";
            public const String Debugging = "debugging:";
            /// <summary>
            /// StartTime is camelCase while RequiresClientConnection is hyphenated, so these names
            /// follow no single casing rule and each must be used exactly as written.
            /// </summary>
            public const String StartTime = "startTime:";
            public const String Statement = "statement:";
            public const String RequiresClientConnection = "requires-client-connection:";
        }

        public static class ProgramCommand
        {
            public const String GetForm = "get";
            public const String SetForm = "set";
            public const String ListForm = "list";
            public const String RemoveForm = "remove";
            public const String CompileForm = "compile";
            public const String PropertiesForm = "properties";
        }

        /// <summary>
        /// Stack forms; pop, show, push and clear are single words, and only remove-results is
        /// hyphenated.
        /// </summary>
        public static class StackCommand
        {
            public const String PopForm = "pop";
            public const String ShowForm = "show";
            public const String PushForm = "push";
            public const String ClearForm = "clear";
            public const String RemoveResultsForm = "remove-results";
        }

        public static class SymbolCommand
        {
            public const String ShowForm = "show";
            public const String ClearForm = "clear";
        }

        /// <summary>
        /// Unlike ParameterNames, these values carry no trailing colon. Bottom matches
        /// StackEnd.Bottom's name only after lowercasing.
        /// </summary>
        public static class SymbolNames
        {
            public const String Force = "force";
            public const String Bottom = "bottom";
            public const String ResumeNow = "resume-now";
            public const String NoDuplicates = "no-duplicates";
        }

        /// <summary>
        /// The video family shares its get and list literals with other families.
        /// </summary>
        public static class VideoCommand
        {
            public const String GetForm = "get";
            public const String ListForm = "list";
            public const String DeleteForm = "delete";
        }
    }
}
