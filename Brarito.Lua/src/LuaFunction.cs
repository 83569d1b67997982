using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Brarito.Core;

namespace Brarito.Lua
{
    /// <summary>
    /// A Lua function: a compiled chunk or a function value handed over by a script.
    /// </summary>
    public sealed class LuaFunction : IDisposable
    {
        private static readonly List<WeakReference<LuaFunction>> LiveFunctions = new List<WeakReference<LuaFunction>>();
        private static int m_pruneAt = 64;
        private readonly LuaVirtualMachine m_vm;
        private bool m_disposed;

        internal LuaFunction(LuaVirtualMachine vm, NLua.LuaFunction function)
        {
            m_vm = vm;
            Function = function;
            Name = vm.Describe(function);
            lock (LiveFunctions)
            {
                if (LiveFunctions.Count >= m_pruneAt)
                {
                    LiveFunctions.RemoveAll(w => !w.TryGetTarget(out var f) || f.m_disposed);
                    m_pruneAt = Math.Max(64, LiveFunctions.Count * 2);
                }
                LiveFunctions.Add(new WeakReference<LuaFunction>(this));
            }
        }

        /// <summary>
        /// The place the function was defined, as "chunk:line".
        /// </summary>
        internal string Name { get; }

        internal NLua.LuaFunction Function { get; }

        /// <summary>
        /// Calls the function and returns its results.
        /// </summary>
        public ReadOnlyCollection<object> Call(params object[] args)
        {
            object[] luaArgs = (args ?? new object[0]).Select(LuaValue.ToLua).ToArray();
            object[] results = m_vm.Guard(() => Function.Call(luaArgs)) ?? new object[0];
            return results.Select(r => LuaValue.FromLua(m_vm, r)).ToList().AsReadOnly();
        }

        public void Dispose()
        {
            m_disposed = true;
            Function.Dispose();
        }

        /// <summary>
        /// Writes the functions that are still held (not disposed) to the log.
        /// </summary>
        public static void LogLuaFunctions()
        {
            List<LuaFunction> functions;
            lock (LiveFunctions)
            {
                functions = LiveFunctions.Select(w => w.TryGetTarget(out var f) ? f : null).Where(f => f != null && !f.m_disposed).ToList();
            }
            LogHelper.Instance.Log("Lua functions held by the engine: {0}", functions.Count);
            foreach (var group in functions.GroupBy(f => f.Name).OrderBy(g => g.Key))
                LogHelper.Instance.Log("...{0} x{1}", group.Key, group.Count());
        }

        /// <summary>
        /// Returns a delegate of the given type that calls this function and converts its first result to
        /// the delegate's return type.
        /// </summary>
        internal Delegate ToDelegate(Type delegateType)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression body = Expression.Call(Expression.Constant(this), typeof(LuaFunction).GetMethod(nameof(CallAs), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance),
                Expression.Constant(invoke.ReturnType, typeof(Type)),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            if (invoke.ReturnType != typeof(void))
                body = Expression.Convert(body, invoke.ReturnType);
            return Expression.Lambda(delegateType, body, parameters).Compile();
        }

        private object CallAs(Type returnType, object[] args)
        {
            var results = Call(args);
            return returnType == typeof(void) ? null : LuaValue.ConvertTo(results.Count > 0 ? results[0] : null, returnType);
        }
    }
}
