using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Brarito.Lua
{
    /// <summary>
    /// A Lua runtime (Lua 5.4 through NLua). Globals are read and written with the indexer; dotted names
    /// ("kernel.log") reach into tables.
    /// </summary>
    public sealed class LuaVirtualMachine : IDisposable
    {
        private readonly NLua.Lua m_lua = new NLua.Lua();
        /// <summary>
        /// The native callbacks handed to Lua; they are held here so that they are not collected while the
        /// runtime can still call them.
        /// </summary>
        private readonly List<KeraLua.LuaFunction> m_methods = new List<KeraLua.LuaFunction>();
        /// <summary>
        /// Wraps a native callback in a Lua function that raises the error the callback returns: lua_error
        /// called from a .NET callback unwinds (longjmp) through the runtime's managed frames, which corrupts
        /// Mono's state, so the callback returns instead (true and its results, or false and the error).
        /// </summary>
        private readonly NLua.LuaFunction m_raiseErrors;

        public LuaVirtualMachine()
        {
            m_lua.State.Encoding = Encoding.UTF8;
            m_lua.HookException += (o, e) => HookException?.Invoke(this, new HookExceptionEventArgs(e.Exception));
            Compiler = new LuaCompiler((string)m_lua["_VERSION"], RuntimeInformation.ProcessArchitecture.ToString());
            m_raiseErrors = (NLua.LuaFunction)m_lua.DoString(
                "local function check(ok, ...) if ok then return ... end error((...), 0) end\n" +
                "return function(native) return function(...) return check(native(...)) end end", "raise errors")[0];
        }

        /// <summary>
        /// Raised when a debug hook handler (see <see cref="LuaDebugger"/>) throws.
        /// </summary>
        public event EventHandler<HookExceptionEventArgs> HookException;

        public LuaCompiler Compiler { get; }

        internal NLua.Lua Lua
        {
            get { return m_lua; }
        }

        public object this[string name]
        {
            get { return LuaValue.FromLua(this, m_lua[name]); }
            set { m_lua[name] = LuaValue.ToLua(value); }
        }

        /// <summary>
        /// Compiles a chunk without running it. Errors name the chunk as given, e.g. "startup.lua:12: message".
        /// </summary>
        public LuaFunction LoadString(string source, string chunkName)
        {
            return new LuaFunction(this, Guard(() => m_lua.LoadString(source, "@" + chunkName)));
        }

        /// <summary>
        /// Compiles and runs a chunk and returns its results. Errors name the chunk [string "chunk"].
        /// </summary>
        public ReadOnlyCollection<object> DoString(string source)
        {
            object[] results = Guard(() => m_lua.DoString(source)) ?? new object[0];
            return results.Select(r => LuaValue.FromLua(this, r)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Makes a static method callable from Lua under the given (possibly dotted) name. Lua arguments are
        /// converted to the parameter types: numbers to any numeric type, tables and functions to
        /// <see cref="LuaTable"/>/<see cref="LuaFunction"/>, functions to delegates; a missing or nil argument
        /// takes the parameter's declared default, else the type's default. A method returning object[] returns
        /// its items as separate Lua values.
        /// </summary>
        /// <param name="replaceExisting">When false, a name that already holds a value is left as it is.</param>
        public void RegisterMethod(string luaName, MethodInfo method, bool replaceExisting)
        {
            if (!replaceExisting && m_lua[luaName] != null)
                return;
            KeraLua.LuaFunction callback = state => Invoke(state, method);
            m_methods.Add(callback);
            m_lua[luaName] = m_raiseErrors.Call(new NLua.LuaFunction(callback, m_lua))[0];
        }

        public void Dispose()
        {
            m_lua.Dispose();
        }

        internal NLua.LuaTable CreateTable()
        {
            m_lua.State.NewTable();
            return (NLua.LuaTable)m_lua.Pop();
        }

        /// <summary>
        /// Returns where a function was defined, as "chunk:line".
        /// </summary>
        internal string Describe(NLua.LuaFunction function)
        {
            var debug = new KeraLua.LuaDebug();
            m_lua.Push(function);
            m_lua.State.GetInfo(">S", ref debug);
            return debug.ShortSource + ":" + debug.LineDefined;
        }

        /// <summary>
        /// Runs an NLua call and turns its exceptions into this library's.
        /// </summary>
        internal T Guard<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (NLua.Exceptions.LuaScriptException e)
            {
                throw new LuaScriptException(e.Message, e.Source, e.IsNetException, e.InnerException);
            }
            catch (NLua.Exceptions.LuaException e)
            {
                throw new LuaException(e.Message, e);
            }
        }

        /// <summary>
        /// The native Lua function behind a registered method: true and the method's results, or false and the
        /// error its exception becomes (raised by the Lua wrapper).
        /// </summary>
        private int Invoke(IntPtr statePointer, MethodInfo method)
        {
            var state = KeraLua.Lua.FromIntPtr(statePointer);
            object error;
            try
            {
                var parameters = method.GetParameters();
                int count = state.GetTop();
                var args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    object value = null;
                    if (i < count)
                    {
                        state.PushCopy(i + 1);
                        state.XMove(m_lua.State, 1);
                        value = LuaValue.FromLua(this, m_lua.Pop());
                    }
                    args[i] = value == null && parameters[i].HasDefaultValue ? parameters[i].DefaultValue : LuaValue.ConvertTo(value, parameters[i].ParameterType);
                }

                object result = method.Invoke(null, args);
                object[] results = method.ReturnType == typeof(void) ? new object[0]
                    : method.ReturnType == typeof(object[]) ? (object[])result ?? new object[0]
                    : new[] { result };
                state.PushBoolean(true);
                foreach (object value in results)
                {
                    m_lua.Push(LuaValue.ToLua(value));
                    m_lua.State.XMove(state, 1);
                }
                return results.Length + 1;
            }
            catch (Exception e)
            {
                error = ToLuaError(state, e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            state.PushBoolean(false);
            m_lua.Push(error);
            m_lua.State.XMove(state, 1);
            return 2;
        }

        /// <summary>
        /// A script error raised further down keeps its own text (and so its location); a .NET exception is
        /// wrapped with the location of the Lua code that called the method (level 2: level 1 is the wrapper).
        /// </summary>
        private static object ToLuaError(KeraLua.Lua state, Exception e)
        {
            var scriptException = e as LuaScriptException;
            if (scriptException != null && !scriptException.IsNetException)
                return scriptException.Message;
            if (scriptException != null)
                return new NLua.Exceptions.LuaScriptException(scriptException.InnerException, scriptException.Source);
            state.Where(2);
            string where = state.ToString(-1);
            state.Pop(1);
            return new NLua.Exceptions.LuaScriptException(e, where);
        }
    }
}
