/*
 * Tests single HAL script instructions outside any compiled program. Each test builds a token list
 * and parses it into an instruction, with an ExecutionResult collecting the errors, and then
 * executes it. Instructions that push values write onto the Stack of
 * ExecutionEngine.Instance.ActiveContext, so those tests set a fresh context first. The
 * constructor runs HalSetUp.Ensure so the statistics instruction has its data directory.
 */
using System;
using System.IO;
using System.Linq;
using Brarito.HAL.Core;
using Brarito.HAL.Script.Framework;
using Brarito.Tests.HAL;
using Xunit;

namespace Brarito.Tests.HALScript
{
    /// <summary>
    /// On the HAL tests' emulated controller (Mode Emulated, logs and stores in HalSetUp.DataDirectory).
    /// </summary>
    [Collection("HAL")]
    public class ScriptFrameworkTests
    {
        public ScriptFrameworkTests() => HalSetUp.Ensure();

        /// <summary>
        /// Builds a TokenList from raw strings in order; the first string is the instruction
        /// keyword, which Parse also receives.
        /// </summary>
        private static TokenList Tokens(params string[] values)
        {
            var tokens = new TokenList();
            tokens.AddRange(values.Select(v => new Token(v)));
            return tokens;
        }

        [Fact]
        public void TimestampTakesNoOperandsAndPushesTheTime()
        {
            var context = new ExecutionContext();
            // The instruction pushes onto the active context, so it must be set before Execute; a
            // fresh context makes Stack.Last the time just pushed.
            ExecutionEngine.Instance.ActiveContext = context;
            var result = new ExecutionResult();
            var timestamp = new TimeStampInstruction();
            timestamp.Parse(Tokens("TIMESTAMP"), result);
            timestamp.Execute(result);

            Assert.Empty(result.Errors);
            Assert.InRange(DateTime.Parse(context.Stack.Last.Value), DateTime.Now.AddMinutes(-1), DateTime.Now);

            var wrong = new ExecutionResult();
            // One extra operand makes Parse report exactly one error, code C002.
            new TimeStampInstruction().Parse(Tokens("TIMESTAMP", "now"), wrong);
            Assert.Equal("C002", Assert.Single(wrong.Errors).Code);
        }

        [Fact]
        public void StatsRejectsAnUnknownOperationAndLogWritesTheCountersKeepingTheLastFile()
        {
            var unknown = new StatisticsInstruction();
            unknown.Parse(Tokens("STATS", "dump"), new ExecutionResult());
            // An unknown operation parses without throwing and fails only at Execute, with an
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => unknown.Execute(new ExecutionResult()));

            var stats = new StatisticsInstruction();
            stats.Parse(Tokens("STATS", "log"), new ExecutionResult());
            // Running log twice still leaves a single HAL-stats-*.log in the Statistics folder,
            // alongside the HAL-stats.log read below.
            stats.Execute(new ExecutionResult());
            stats.Execute(new ExecutionResult());

            Assert.Single(Directory.GetFiles(Path.Combine(HalSetUp.DataDirectory, "Statistics"), "HAL-stats-*.log"));
            string[] lines = File.ReadAllLines(Path.Combine(HalSetUp.DataDirectory, "Statistics", "HAL-stats.log"));
            Assert.Contains("Camera failure counter has a value of 0", lines);
            Assert.Contains("Motion control communication failure counter has a value of 0", lines);
        }

        [Fact]
        public void TesterReadDiskJobInTheEmulatedModePushesFixedResults()
        {
            var context = new ExecutionContext();
            ExecutionEngine.Instance.ActiveContext = context;
            // The job type is non-public, so it is created by reflection and run through
            // NativeJobAdapter.Execute.
            var job = (NativeJobAdapter)Activator.CreateInstance(typeof(NativeJobAdapter).Assembly.GetType("Brarito.HAL.Script.Framework.TesterReadDiskJob"), true);
            job.Execute();

            string[] results = context.Stack.ToArray();
            // In the emulated mode the job pushes three values: the second is the barcode count of
            // 4, the third the id 999999.
            Assert.Equal(3, results.Length);
            Assert.StartsWith("RESULT|NumBarcodes||||4|", results[1]);
            Assert.StartsWith("RESULT|Read-ID|||999999|Id read.|", results[2]);
        }
    }
}
