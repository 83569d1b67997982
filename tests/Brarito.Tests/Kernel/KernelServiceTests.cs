/*
 * Tests the Lua kernel service. The constructor registers a fake IDebugService and the function
 * registry, initializes KernelService, resets the registry and registers every kernel function it
 * returns, so each test runs chunks against a freshly registered set. Tests cover Lua names in the
 * registry, values returned from Lua to .NET, and Lua functions passed to a .NET service as
 * delegates. They also cover how script errors and .NET exceptions reach the debugger with chunk
 * name and line. Dispose removes the debug and tween services.
 */
using System;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Kernel;
using Brarito.Lua;
using Xunit;

namespace Brarito.Tests.Kernel
{
    [Collection("Kiosk engine")]
    public class KernelServiceTests : IDisposable
    {
        private readonly FakeDebugService debugService = new FakeDebugService();

        public KernelServiceTests()
        {
            ServiceLocator.Instance.AddService(typeof(IDebugService), debugService);
            ServiceLocator.Instance.AddService(typeof(IKernelFunctionRegistryService), KernelFunctionRegistryService.Instance);
            KernelService.Instance.Initialize();
            KernelFunctionRegistryService.Instance.Reset();
            KernelService.Instance.RegisterFunctions(KernelFunctionRegistryService.Instance.GetKernelFunctions());
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IDebugService));
            ServiceLocator.Instance.RemoveService(typeof(ITweenService));
        }

        [Fact]
        public void RegistryFindsCoreFunctionsUnderTheirLuaNames()
        {
            var names = KernelFunctionRegistryService.Instance.GetKernelFunctions().SelectMany(f => f.Attributes).Select(a => a.Name).ToList();
            Assert.Contains("kernel.round", names);
            Assert.Contains("kernel.createactor", names);
            Assert.Contains("scheduler_services.add_entry", names);
            // No Lua name may be registered by more than one kernel function.
            Assert.Equal(names.Count, names.Distinct().Count());
        }

        [Fact]
        public void ChunkCallsKernelFunctionAndGetsItsResult()
        {
            var results = KernelService.Instance.ExecuteChunk("return kernel.round(2.345, 2), kernel.stopwatchisrunning('none')");
            // 2.345 rounded to 2 places gives 2.35, compared to 10 decimal places;
            // stopwatchisrunning on an unknown name returns false.
            Assert.Equal(2.35, System.Convert.ToDouble(results[0]), 10);
            Assert.Equal(false, results[1]);
        }

        [Fact]
        public void LuaFunctionPassedAsDelegateIsCalled()
        {
            // ImmediateTweenService calls both handlers inside CreateTween, so got is 8 and ended
            // is true before the chunk returns.
            ServiceLocator.Instance.AddService(typeof(ITweenService), new ImmediateTweenService());
            var results = KernelService.Instance.ExecuteChunk(
                "local got, ended; kernel.tweencreate('fade', 'LINEAR', 0, 8, 100, function(v) got = v end, function() ended = true end); return got, ended");
            Assert.Equal(8.0, System.Convert.ToDouble(results[0]));
            Assert.Equal(true, results[1]);
        }

        [Fact]
        public void ScriptErrorReachesDebuggerWithChunkAndLine()
        {
            // The inner chunk is named @startup.lua, and the debugger receives startup.lua. The
            // line is 2 because error is called on the chunk's second line.
            var error = Assert.ThrowsAny<LuaException>(() => KernelService.Instance.ExecuteChunk(
                "local f = load('local a = 1\\nerror(\"boom\")', '@startup.lua'); f()"));
            // With the fake debug service enabled, the call returns true and passes chunk, line
            // and message to ActivateDebugger.
            Assert.True(KernelService.Instance.RaiseDebuggerOrError(error, "fallback"));
            Assert.Equal("startup.lua", debugService.Chunk);
            Assert.Equal(2, debugService.Line);
            Assert.Contains("boom", debugService.Message);
        }

        [Fact]
        public void NetExceptionInKernelFunctionIsReportedAsSuch()
        {
            ServiceLocator.Instance.RemoveService(typeof(IDataCacheService));
            var error = Assert.ThrowsAny<LuaException>(() => KernelService.Instance.ExecuteChunk("\nkernel.registerimagefromcache('a', 'b')"));
            KernelService.Instance.RaiseDebuggerOrError(error, "fallback");
            Assert.Equal(2, debugService.Line);
            Assert.Contains("IDataCacheService is not registered.", debugService.Message);
        }

        /// <summary>
        /// Tween service that runs a tween at once: the change handler gets the finish value, then
        /// the end handler is called; the other members do nothing.
        /// </summary>
        private class ImmediateTweenService : ITweenService
        {
            public void CreateTween(string name, TweenType type, float begin, float finish, float duration, TweenChange changeHandler, TweenEnd endHandler)
            {
                changeHandler(finish);
                endHandler();
            }

            public void StartTween(string name) { }
            public void StopTween(string name) { }
            public void RemoveTween(string name) { }
            public void Reset() { }
        }

        /// <summary>
        /// Records the arguments of the last ActivateDebugger call so tests can read them back.
        /// </summary>
        private class FakeDebugService : IDebugService
        {
            public string Chunk;
            public int Line;
            public string Message;

            public bool IsEnabled => true;
            public bool IsApplicationRunning { get; set; }
            public void SetDebuggerInstance(object debugger) { }
            /// <summary>
            /// The one-argument overload records only the chunk name and leaves Line and Message as
            /// they were.
            /// </summary>
            public void ActivateDebugger(string chunkName) => Chunk = chunkName;

            public void ActivateDebugger(string chunkName, int line, string message)
            {
                Chunk = chunkName;
                Line = line;
                Message = message;
            }
        }
    }
}
