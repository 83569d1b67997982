/*
 * Holds named script programs and a list of jobs, and runs jobs one at a time. Compile reads,
 * checks and stores a script. Schedule turns a stored script, or a native HalProgram of that name,
 * into a job. A background thread started by Start polls the list for the next ready Pending job,
 * while ExecuteImmediate runs a one-line job on the caller's thread. Both paths go through
 * Execute, whose lock keeps two jobs from running together, and point the execution engine at the
 * job's own context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Brarito.HAL.Core;
using Brarito.HAL.Script.Framework;

namespace Brarito.HAL.Service
{
    /// <summary>
    /// Keeps the compiled programs and the jobs, and runs one pending job at a time: the highest priority
    /// first, none before its start time.
    /// </summary>
    public class Scheduler
    {
        /// <summary>
        /// Taken for the whole of Execute, so the loop thread and ExecuteImmediate callers wait for
        /// each other.
        /// </summary>
        private readonly object m_run = new object();
        /// <summary>
        /// Keys ignore case, so "Vend" and "vend" name the same stored script.
        /// </summary>
        private readonly Dictionary<string, List<string>> m_programs = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Job> m_jobs = new List<Job>();

        public static Scheduler Instance { get { return Singleton<Scheduler>.Instance; } }

        /// <summary>
        /// The id of the job now running, or "Idle".
        /// </summary>
        public string Status { get; private set; } = "Idle";

        public void Start()
        {
            // A background thread, so it does not keep the process alive once the foreground
            // threads end.
            new Thread(Run) { IsBackground = true, Name = "HAL scheduler" }.Start();
        }

        /// <summary>
        /// Reads a script file, one statement a line, and keeps it under the name after parsing it once.
        /// </summary>
        public ErrorList Compile(string path, string name)
        {
            // Lines are trimmed and blank ones dropped, so each kept line holds exactly one
            // statement.
            var lines = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            var result = new ExecutionResult();
            Parse(lines, result);
            // A script with any parse error is not stored. A clean one replaces an earlier script
            // of the same name.
            if (result.Errors.Count == 0)
                lock (m_programs)
                    m_programs[name] = lines;
            return result.Errors;
        }

        public IEnumerable<string> Programs
        {
            // Compiled names come first; a native name that differs only in case from a compiled
            // one is listed once.
            get { lock (m_programs) return m_programs.Keys.Union(HalProgram.Names, StringComparer.OrdinalIgnoreCase).ToList(); }
        }

        public Job Schedule(string program, ErrorList errors)
        {
            List<string> lines;
            // A null name is looked up as the empty string rather than throwing.
            lock (m_programs)
                m_programs.TryGetValue(program ?? string.Empty, out lines);
            // A compiled script shadows a native program of the same name; HalProgram.Create is
            // tried only when no script matched.
            HalProgram native = lines == null ? HalProgram.Create(program) : null;
            if (lines == null && native == null)
            {
                errors.Add(Error.NewError("S001", "There is no program named " + program + ".", null));
                return null;
            }
            var result = new ExecutionResult();
            // A native program becomes a single NativeInstruction, so the job runs it as one step.
            var job = new Job { ProgramName = program, Program = native == null ? Parse(lines, result) : new List<Instruction> { new NativeInstruction(native) } };
            lock (m_jobs)
                m_jobs.Add(job);
            return job;
        }

        public Job GetJob(string id)
        {
            lock (m_jobs)
                return m_jobs.FirstOrDefault(j => j.ID == id);
        }

        public List<Job> Jobs
        {
            get { lock (m_jobs) return m_jobs.ToList(); }
        }

        public void Trash(Job job)
        {
            lock (m_jobs)
                m_jobs.Remove(job);
        }

        /// <summary>
        /// Runs one statement in a job of its own, at once.
        /// </summary>
        public Job ExecuteImmediate(string statement)
        {
            var result = new ExecutionResult();
            // The statement is parsed as a one-line program; its parse errors are copied to the
            // job before it runs.
            var job = new Job { ProgramName = "immediate", Priority = ProgramPriority.Immediate, Program = Parse(new List<string> { statement }, result) };
            job.Errors.AddRange(result.Errors);
            lock (m_jobs)
                m_jobs.Add(job);
            // Runs on the caller's thread and blocks on m_run while another job is executing. A
            // statement that fails to parse is marked Errored without running.
            if (job.Errors.Count == 0)
                Execute(job);
            else
                job.Status = ExecutionContextStatus.Errored;
            return job;
        }

        private void Run()
        {
            while (true)
            {
                // Works on a copy from Jobs, so the list is not locked while the loop chooses.
                // OrderBy sorts priorities by ascending enum value and is stable, so equal
                // priorities run in the order they were added.
                Job next = Jobs.Where(j => j.Status == ExecutionContextStatus.Pending && (!j.StartTime.HasValue || j.StartTime <= DateTime.Now))
                    .OrderBy(j => j.Priority).FirstOrDefault();
                if (next == null)
                    Thread.Sleep(100);
                else
                    Execute(next);
            }
        }

        private void Execute(Job job)
        {
            lock (m_run)
            {
                Status = job.ID;
                job.Status = ExecutionContextStatus.Running;
                job.Messages.Add(DateTime.Now.ToString("s") + "|Running " + job.ProgramName);
                // Instructions work on the engine's active context, so each job's stack stays its
                // own.
                ExecutionEngine.Instance.ActiveContext = job.Context;
                Stopwatch watch = Stopwatch.StartNew();
                var result = new ExecutionResult();
                try
                {
                    foreach (Instruction instruction in job.Program)
                    {
                        instruction.Execute(result);
                        // Stops at the first error, or once the job's status has been changed from
                        // Running while it executes.
                        if (result.Errors.Count > 0 || job.Status != ExecutionContextStatus.Running)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the run and is recorded as error S002, with the full
                    // exception text as detail.
                    result.Errors.Add(Error.NewError("S002", ex.Message, ex.ToString()));
                }
                job.ExecutionTime = watch.Elapsed;
                job.Errors.AddRange(result.Errors);
                // Only a job still Running gets a final status; a status set from elsewhere during
                // the run is kept.
                if (job.Status == ExecutionContextStatus.Running)
                    job.Status = result.Errors.Count > 0 ? ExecutionContextStatus.Errored : ExecutionContextStatus.Completed;
                job.Messages.Add(DateTime.Now.ToString("s") + "|" + job.Status);
                Status = "Idle";
            }
        }

        /// <summary>
        /// Each statement's mnemonic (its first word) names the script framework's instruction.
        /// </summary>
        private static List<Instruction> Parse(List<string> lines, ExecutionResult result)
        {
            var instructions = new List<Instruction>();
            foreach (string line in lines)
            {
                var tokens = new TokenList();
                // Splits on runs of whitespace, so "MOVE  X 3" gives the tokens MOVE, X and 3.
                tokens.AddRange(Regex.Split(line, "\\s+").Select(t => new Token(t)));
                // Searches only the assembly that defines Instruction, creating one instance of
                // every concrete subclass to read its Mnemonic. NativeInstruction is declared
                // here, not there, so a script line never selects it.
                Type type = typeof(Instruction).Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Instruction)) && !t.IsAbstract
                    && string.Equals(((Instruction)Activator.CreateInstance(t)).Mnemonic, tokens[0].Value, StringComparison.OrdinalIgnoreCase));
                if (type == null)
                {
                    // An unknown mnemonic is reported with the whole line as detail, and parsing
                    // goes on, so every bad line is reported in one pass.
                    result.Errors.Add(Error.NewError("C001", "Unknown instruction: " + tokens[0].Value, line));
                    continue;
                }
                var instruction = (Instruction)Activator.CreateInstance(type);
                // The instruction gets all the tokens, its mnemonic included, and adds its own
                // parse errors to result.
                instruction.Parse(tokens, result);
                instructions.Add(instruction);
            }
            return instructions;
        }

        /// <summary>
        /// Private, so the instance comes only through Instance.
        /// </summary>
        private Scheduler()
        {
        }

        /// <summary>
        /// Runs one of the programs the service holds (022's HalProgram) as the job's single statement.
        /// </summary>
        private sealed class NativeInstruction : Instruction
        {
            private readonly HalProgram m_program;

            public NativeInstruction(HalProgram program)
            {
                m_program = program;
            }

            public override string Mnemonic
            {
                get { return "NATIVE"; }
            }

            protected override void OnExecute(ExecutionResult result)
            {
                // Runs the whole native program, then copies its errors so that Execute stops and
                // marks the job Errored.
                m_program.Execute();
                result.Errors.AddRange(m_program.Errors);
            }
        }
    }
}
