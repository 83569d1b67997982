using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.REDS.Framework;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// Provides a simple Kernel service implementation used to extend the Core services through .NET Reflection and Lua scripting.
    /// </summary>
    /// <remarks>
    /// The kernel service provides two layers of support.  First, it provides support for the services that are supported by the core
    /// layer of the KIOSK software.  The services include accessing environment variables, managed extension, logging and file access.  Lua
    /// scripts are loaded and extended by defining class methods that are attributed using the <see cref="KernelFunctionAttribute"/> custom attribute.
    /// Second, it provides a means to execute Lua scripts using the underlying Lua runtime.  Scripts are invoked by calling the <see cref="ExecuteScript"/>
    /// method that is passed a resource name that is associated with an instance of the <see cref="IResourceBundleService"/> managed service.  A call
    /// to Lua is scoped to one of the dependency resources that are assigned to the Lua script. If any dependencies are missing the method call fails.
    /// </remarks>
    public sealed class KernelService : IKernelService, IDisposable
    {
        /// <summary>
        /// The constructor is private, so the only instance is the one handed out by Singleton
        /// through Instance.
        /// </summary>
        public static KernelService Instance => Singleton<KernelService>.Instance;

        /// <summary>
        /// This is the cache key for the garbage collection chunk compiled in Reset. It shares
        /// m_compiledScripts with resource names, so a resource with this exact name would collide
        /// with it.
        /// </summary>
        private const string CollectGarbageScript = "___CollectGarbage";
        /// <summary>
        /// Compiled chunks are cached by resource name and are compiled only once per runtime.
        /// Reset disposes every entry before it replaces the virtual machine.
        /// </summary>
        private readonly IDictionary<string, LuaFunction> m_compiledScripts = new Dictionary<string, LuaFunction>();
        private DateTime m_lastGarbageCollection;
        private string m_startupScriptResourceName;
        private readonly HashSet<string> m_loadingDependencies = new HashSet<string>();
        private KernelService() { }

        public event WaitingForDebuggerAction WaitingForDebuggerAction = null;
        public event DebuggerStopping DebuggerStopping = null;

        /// <summary>
        /// Returns a flag that indicates if the user application is running.
        /// </summary>
        public bool IsApplicationRunning { get; private set; }
        public bool IsTestPlanExecuting { get; private set; }

        /// <summary>
        /// Resets the Lua runtime
        /// </summary>
        public void Reset()
        {
            IsApplicationRunning = false;
            m_startupScriptResourceName = null;
            // Environment handlers are cleared before the old runtime is disposed so that no
            // handler keeps pointing into a dead Lua state.
            EnvironmentFunctions.Reset(); // Reset the Environment Functions to clean out any orphaned event handlers.
            LogHelper.Instance.Log("Reset kernel service.");
            foreach (var compiledScript in m_compiledScripts)
            {
                LogHelper.Instance.Log("...Disposing compiled Lua script '{0}'.", compiledScript.Key);
                // Cached functions belong to the old runtime and are disposed before it is.
                // Clearing the cache afterwards stops a stale function from being handed back by
                // LoadScript.
                compiledScript.Value.Dispose();
            }
            m_compiledScripts.Clear();
            if (LuaRuntime != null)
            {
                try
                {
                    // A failure while disposing is logged and swallowed so that a new runtime is
                    // always created below.
                    LuaRuntime.Dispose();
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was rasied in KernelService.Reset.", ex);
                }
                finally
                {
                    LuaRuntime = null;
                }
            }

            // Everything registered against the old runtime, such as kernel functions and globals,
            // is gone after this line and must be registered again by the caller.
            LuaRuntime = new LuaVirtualMachine();
            LogHelper.Instance.Log("...Lua compiler version: {0}, architecture: {1}.", LuaRuntime.Compiler.Version, LuaRuntime.Compiler.Architecture);

            // The debugger starts out off. SetDebuggingState and SetDebuggingFullTrace switch it
            // on later.
            LuaDebugger = new LuaDebugger(LuaRuntime)
            {
                Enabled = false,
                FullTrace = false
            };

            LuaRuntime.HookException += (o, e) =>
            {
            };

            LuaDebugger.FullTraceData += (o, e) =>
            {
                DebugState = e.DebugInfo;
            };

            LuaDebugger.Stopping += (o, e) =>
            {
                if (DebuggerStopping != null)
                    DebuggerStopping(e.FileName, e.Line, e.Action.ToString());
            };

            LuaDebugger.WaitingForAction += (o, e) =>
            {
                // When nobody is subscribed, execution is resumed at once. Without this the script
                // would stay paused with no one to resume it.
                if (WaitingForDebuggerAction == null)
                {
                    LuaDebugger.Run();  // Continue to the end.
                    return;
                }

                WaitingForDebuggerAction();
            };

            bool ignore;

            // The collector chunk is compiled into the cache at startup. ExecuteScript looks for
            // it by key before it runs a periodic collection.
            LoadScript(CollectGarbageScript, "collectgarbage( 'collect' ); return collectgarbage( 'count' )", out ignore);
            IDebugService debugService = ServiceLocator.Instance.GetService<IDebugService>();
            if (debugService != null)
                debugService.SetDebuggerInstance(LuaDebugger);

            // This restarts the five minute garbage collection interval from the moment of the
            // reset.
            m_lastGarbageCollection = DateTime.Now;
        }

        /// <summary>
        /// Disposes the Kernel and the associated Lua runtime.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (LuaRuntime != null)
                {
                    LuaRuntime.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in KernelService.Dispose.", ex);
            }
        }

        /// <summary>
        /// Format Lua values (primarily LuaTables) and returns the string representation.
        /// </summary>
        /// <param name="value">The lua value from the execution engine that should be returned to the .NET Runtime.</param>
        /// <returns>Formatted string value.</returns>
        public string FormatLuaValue(object value)
        {
            // A null value throws here, because value.ToString() is called without a check.
            return value is LuaTable ? LuaHelper.FormatLuaValue(value) : value.ToString();
        }

        /// <summary>
        /// Executes a Lua chunk.
        /// </summary>
        /// <param name="chunk">The Lua chunk to execute.</param>
        /// <returns>
        /// Returns a readonly collection of <see cref="Object"/> representing the result of the
        /// execution of the Lua chunk (which may include zero or more return values)
        /// </returns>
        public ReadOnlyCollection<object> ExecuteChunk(string chunk)
        {
            return LuaRuntime.DoString(chunk);
        }

        /// <summary>
        /// Executes a global Lua function by name.
        /// </summary>
        /// <param name="functionName">The name of the Lua function to execute.</param>
        /// <param name="parms">A variable list of parameters that the Lua function may consume.</param>
        /// <returns>
        /// Returns a readonly collection of <see cref="Object"/> that represents the result of
        /// the execution of the Lua function (which may include zero or more return values).
        /// </returns>
        public ReadOnlyCollection<object> ExecuteFunction(string functionName, params object[] parms)
        {
            LuaFunction f = LuaRuntime[functionName] as LuaFunction;
            // This returns null, not an empty collection, when the global is missing or is not a
            // function.
            return f != null ? f.Call(parms) : null;
        }

        /// <summary>
        /// Dumps the list of cached Lua functions to the log.
        /// </summary>
        public void LogLuaFunctions()
        {
            LuaFunction.LogLuaFunctions();
        }

        /// <summary>
        /// Turns a list of items into a 1-base Lua table.
        /// </summary>
        /// <typeparam name="T">The type of the enumerator whose values are to be copied to a 1-based table.</typeparam>
        /// <param name="enumerator">The options set that contains values to be copied to the output table</param>
        /// <returns>A Lua table that contains 1-based indicies whose values are the enumerated options.</returns>
        public object ToLuaTable<T>(IEnumerable<T> enumerator)
        {
            if (enumerator == null)
                return null;
            LuaTable luaTable = new LuaTable(LuaRuntime);
            // Lua arrays start at 1. For example, {a, b} becomes t[1]=a and t[2]=b.
            int i = 1;
            foreach (T t in enumerator)
            {
                luaTable[i] = t;
                ++i;
            }
            return luaTable;
        }

        /// <summary>
        /// Raises a Lua debugger or LUA-RUN-ERROR for the specified resource
        /// </summary>
        /// <param name="e">The exception to check.</param>
        /// <param name="resourceName">The name of the REDS resource that threw the exception.</param>
        public bool RaiseDebuggerOrError(Exception e, string resourceName)
        {
            LuaException ex = e as LuaException;

            // Only Lua exceptions are handed to the debugger or reported. Any other exception is
            // left to the caller, and false tells the caller so.
            if( ex == null)
                return false;

            ex.RaiseDebuggerOrError(resourceName);
            return true;
        }

        /// <summary>
        /// Executes the startup script that is attached to the active bundle
        /// </summary>
        public void ExecuteApplication()
        {
            // The startup name is set only by a successful LoadStartupScript and is cleared by
            // Reset.
            if (string.IsNullOrEmpty(m_startupScriptResourceName))
            {
                LogHelper.Instance.Log("No startup script resouce has been loaded into the runtime.", LogEntryType.Error);
                return;
            }
            ExecuteScript(m_startupScriptResourceName);
            // The running flag is set even when ExecuteScript returned null after a script
            // failure.
            IsApplicationRunning = true;

            IDebugService debugService = ServiceLocator.Instance.GetService<IDebugService>();
            if (debugService != null)
                debugService.IsApplicationRunning = true;
        }

        /// <summary>
        /// Programmatically executes testing resources associated with an application as part of an automated testing suite.
        /// </summary>
        /// <param name="resourceName">A string that represents the file name of the bundle that contains the application
        /// test plan resources.</param>
        public void ExecuteTestPlan(string resourceName)
        {
            // This guard stops a second plan from starting while one is running. It is not
            // thread-safe, because the flag is a plain property.
            if (IsTestPlanExecuting)
                return;

            IResourceBundleService bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            XmlNode testControlResource = bundleService.GetXml(resourceName);

            if (testControlResource == null)
            {
                LogHelper.Instance.LogTo("TestServices", "Test Control resource not found; Integration tests aborted.");
                return;
            }

            XmlNodeList testSets = testControlResource.SelectNodes("testset");
            // SelectNodes returns an empty list, not null, when nothing matches. In that case the
            // loop simply runs zero times.
            if (testSets == null)
            {
                LogHelper.Instance.LogTo("TestServices", "Test Control contains no valid test sets");
                return;
            }

            // The flag is cleared only on normal completion. An exception inside the loop leaves
            // it true, and every later call then returns at once.
            IsTestPlanExecuting = true;
            foreach (XmlNode testSet in testSets)
            {
                LogHelper.Instance.LogTo("TestServices", "TestSet " + testSet.GetAttributeValue<string>("name"));
                LogHelper.Instance.LogTo("TestServices", ">  Test: Setup");
                XmlNode setupNode = testSet.SelectSingleNode("setup");
                RunTestScripts(setupNode);

                LogHelper.Instance.LogTo("TestServices", ">  Test: Start Bundle Application");
                // The application runs between the setup and execution stages so that the
                // execution scripts drive a live application.
                ExecuteApplication();

                LogHelper.Instance.LogTo("TestServices", ">  Test: Execution");
                XmlNode executeNode = testSet.SelectSingleNode("execution");
                RunTestScripts(executeNode);

                IScreenService screenService;

                screenService = ServiceLocator.Instance.GetService<IScreenService>();
                screenService.CloseKioskApplication();

                LogHelper.Instance.LogTo("TestServices", ">  Test: Deactivate Bundle Application");
                // Switching to the bundle that is already active reloads it, so the next test set
                // starts from a fresh state.
                bundleService.SetSwitchToBundle(bundleService.ActiveBundle);
                IResourceBundle unused;
                bundleService.Switch(out unused);

                LogHelper.Instance.LogTo("TestServices", ">  Test: Teardown");
                XmlNode teardownNode = testSet.SelectSingleNode("teardown");
                RunTestScripts(teardownNode);
            }

            IsTestPlanExecuting = false;

            LogHelper.Instance.LogTo("TestServices", "Execute Test Plan completed, exiting the application.");

            // The unsafe shutdown is applied only when the wait reports that switching became
            // possible within five minutes.
            if (WaitForSafeShutDown() == true)
            {
                ExecuteChunk("kernel.applyunsafeshutdown()");
            }
        }

        /// <summary>
        /// Initializes the kernel service instance and registers it with the service stack.
        /// </summary>
        /// <returns>An error list with any errors that were raised during initialization.</returns>
        public ErrorList Initialize()
        {
            ErrorList errors = new ErrorList();
            // The service is registered before Reset so that it can be located while the runtime
            // is being built.
            ServiceLocator.Instance.AddService(typeof(IKernelService), Instance);
            Reset();
            return errors;
        }

        /// <summary>
        /// Shuts down the <see cref="KernelService"/> instance and releases the resource associated
        /// with the underlying Lua runtime.
        /// </summary>
        public void Shutdown()
        {
            if ( LuaRuntime != null)
                LuaRuntime.Dispose();
        }

        public void SetDebuggingFullTrace( bool enabled )
        {
            if (LuaDebugger == null)
                return;

            LuaDebugger.FullTrace = enabled;
        }

        public void SetDebuggingState( bool enabled )
        {
            if (LuaDebugger == null)
                return;

            LuaDebugger.Enabled = enabled;
        }

        /// <summary>
        /// Loads the specified startup script into the Lua engine
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public bool LoadStartupScript(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                return false;

            IResourceBundleService bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            string scriptText = bundleService.GetScript(resourceName);

            if (scriptText == null)
                return false;

            bool ignore;

            // The text is only compiled and cached here, not run. ExecuteApplication runs it
            // later.
            LuaFunction f = LoadScript(resourceName, scriptText, out ignore);

            if (f != null)
            {
                m_startupScriptResourceName = resourceName;
            }

            return f != null;
        }

        /// <summary>
        /// Executes the specified script that is defined.
        /// </summary>
        /// <param name="resourceName">The name of the script to execute.</param>
        /// <returns>
        /// Returns a readonly collection of <see cref="Object"/> that represents the return
        /// values from the Lua execution stack.
        /// </returns>
        /// <remarks>
        /// <para>This method resolves the content of a Lua script stored in the current resource bundle using
        /// the resource name specified in the <see cref="resourceName"/> parameter.
        /// The method loads the dependent resources of the script prior
        /// to calling the Lua runtime.  If a dependent resource fails to load
        /// the execution fails and null is returned to the caller.
        /// </para>
        /// </remarks>
        public ReadOnlyCollection<object> ExecuteScript(string resourceName)
        {
            try
            {
                IResourceBundleService bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                IResource script = bundleService.GetResource(resourceName);

                if (script == null)
                    return null;

                // Ensure that this resource has all of the dependent resources before executing a script.
                if (LoadDependentScripts(script.Dependencies, bundleService) == false)
                    return null;

                IResourceAspect codeAspect = script.GetAspect("content");

                object code = codeAspect.GetContent();

                string content;

                if (code is byte[])
                {
                    // Byte content is decoded as ASCII. Any byte above 127 becomes '?', unlike the
                    // UTF-8 decoding used for test scripts.
                    content = Encoding.ASCII.GetString(code as byte[]);
                }
                else
                    content = (string)code;

                if (string.IsNullOrEmpty(content))
                {
                    LogHelper.Instance.Log("*** Script resource '{0}' content aspect has no content.", script.Name);
                    return null;
                }

                bool ignore;
                // A name that is already cached returns the cached function, so new content under
                // the same name is ignored until Reset.
                LuaFunction function = LoadScript(resourceName, content, out ignore);

                if (function == null)
                {
                    LogHelper.Instance.Log("Unable to compile script resource '{0}'", resourceName);
                    return null;
                }
                ReadOnlyCollection<object> luaValues = function.Call();

                TimeSpan lastCollectTime = DateTime.Now - m_lastGarbageCollection;
                // Collection runs at most once every five minutes, and only after a script
                // succeeds. For example, a script finishing 5.5 minutes after the last collection
                // triggers a new one.
                if (lastCollectTime.TotalMinutes > 5 && m_compiledScripts.ContainsKey(CollectGarbageScript))
                {
                    ReadOnlyCollection<object> garbageCollectorStats = m_compiledScripts[CollectGarbageScript].Call();
                    // The collector chunk returns collectgarbage('count'), which is the Lua heap
                    // size in kilobytes.
                    LogHelper.Instance.Log("Lua garbage collection cycle complete, current Lua heap size: {0}", garbageCollectorStats[0]);
                    m_lastGarbageCollection = DateTime.Now;
                }

                return luaValues;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing service, is turned into a null result. Only Lua
                // exceptions are reported.
                RaiseDebuggerOrError(ex, resourceName);
                return null;
            }
        }

        /// <summary>
        /// Registers a group of kernel functions that are grouped under a single namespace in the Lua runtime (i.e. events).
        /// </summary>
        /// <param name="functionInfos">
        /// A <see cref="ReadOnlyCollection{KernelFunctionInfo}">read-only collection of classes</see> that contain <see cref="MethodInfo">methods</see> that are consumed by the
        /// Lua runtime.
        /// </param>
        /// <remarks>
        /// This method uses the <see cref="KernelFunctionInfo"/> and <see cref="KernelFunctionAttribute"/> custom attributes to provide access to
        /// the interfaces required to implement functionaity that is similar to Lua itself.  Methods must be bound using both the <see cref="KernelFunctionAttribute"/> 
        /// and the <see cref="KernelFunctionInfo"/> attributes.
        /// </remarks>
        public void RegisterFunctions(ReadOnlyCollection<KernelFunctionInfo> functionInfos)
        {
            if (LuaRuntime == null)
                return;

            foreach (KernelFunctionInfo info in functionInfos)
            {
                foreach (KernelFunctionAttribute attrib in info.Attributes)
                {
                    string s = attrib.GetNamespace();
                    // The namespace table is created before the method is registered so that a
                    // dotted name like "kernel.log" has a parent table to go into.
                    if (LuaRuntime[s] == null)
                    {
                        LuaRuntime[s] = new LuaTable(LuaRuntime);
                    }
                    LuaRuntime.RegisterMethod(attrib.Name, info.Method, true);
                }
            }
        }

        public object NewTable()
        {
            return new LuaTable(LuaRuntime);
        }

        internal LuaFunction LoadScript(string scriptName, string scriptSource, out bool wasCached)
        {
            wasCached = true;
            // Compilation happens only on a cache miss. wasCached lets callers avoid running a
            // dependency a second time.
            if (!m_compiledScripts.ContainsKey(scriptName))
            {
                // If LoadString fails, the exception propagates and the name stays uncached.
                m_compiledScripts[scriptName] = LuaRuntime.LoadString(scriptSource, scriptName);
                wasCached = false;
            }

            return m_compiledScripts[scriptName];
        }

        internal LuaDebugger LuaDebugger
        {
            get; set;
        }

        internal LuaDebugInfo DebugState
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the instance of the Lua runtime implementation.
        /// </summary>
        internal LuaVirtualMachine LuaRuntime
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves all of the dependent scripts that should be loaded with a resource.
        /// </summary>
        /// <param name="resourceNames">The collection of dependency resource names to resolve.</param>
        /// <param name="bundleService">The <see cref="IResourceBundleService">resource bundle service</see> that is
        /// used to resolve the resource names specified in the <see cref="resourceNames"/> parameter to an instance
        /// of the <see cref="IResource"/> interface.</param>
        /// <returns>
        /// Returns true if all dependent scripts load and execute without error, skipping missing or empty resources;
        /// otherwise returns false if there is no active bundle or a dependent script fails.
        /// </returns>
        /// <remarks>
        /// <para>
        /// If more than one instance of a dependent resource is defined within the dependency resolution chain
        /// the first instance that is encountered is executed.  Any other instances of the resource that are attached
        /// to a different resource are not executed again.
        /// </para>
        /// </remarks>
        private bool LoadDependentScripts(IEnumerable<string> resourceNames, IResourceBundleService bundleService)
        {
            // This returns false when no bundle is active, even if the dependency list is empty.
            if (!bundleService.HasActiveBundle())
                return false;

            foreach (string dependentResourceName in resourceNames)
            {
                IResource resource = bundleService.GetResource(dependentResourceName);

                if (resource == null)
                {
                    // If we couldn't find the resource, there might be an issue with the META.XML file.   We don't want to exit out of the kiosk application.  Instead,
                    // it will log an error message and continue with the startup.

                    LogHelper.Instance.Log("Resource with name '{0}' not found.", dependentResourceName);
                    // Missing dependencies are skipped rather than failing the load, so that a bad
                    // manifest entry does not stop the kiosk.
                    continue;
                }

                // Check to see if this resource has dependencies, and execute them if so.
                if (resource.Dependencies.Count > 0)
                {
                    if (!m_loadingDependencies.Add(resource.Name))
                        continue;
                    LogHelper.Instance.Log(".....Dependent resources: {1}", resource.Name, resource.Dependencies.Join(","));
                    // Dependencies are loaded depth first, so a resource's own dependencies run
                    // before it. A resource already being resolved further up is skipped here.
                    try
                    {
                        if (LoadDependentScripts(resource.Dependencies, bundleService) == false)
                            return false;    // Abort the script load if any of the dependent scripts fail to load.
                    }
                    finally
                    {
                        m_loadingDependencies.Remove(resource.Name);
                    }
                }

                // Byte content is decoded as ASCII, the same as in ExecuteScript.
                object code = resource.GetAspect("content").GetContent();
                string content = code is byte[] ? Encoding.ASCII.GetString((byte[])code) : (string)code;

                if (string.IsNullOrEmpty(content))
                {
                    LogHelper.Instance.Log("*** Script resource '{0}' content aspect is empty.", resource.Name);
                    continue;
                }
                bool cached;
                LuaFunction function = LoadScript(resource.Name, content, out cached);

                if (cached)
                    continue; // Don't execute dependent chunks a second time;  only load new dependent chunks.

                try
                {
                    LogHelper.Instance.Log("...Execute script resource '{0}'.", resource.Name);
                    function.Call();
                }
                catch (Exception ex)
                {
                    RaiseDebuggerOrError(ex, resource.Name);
                    return false;
                }


            }

            return true;
        }

        private void RunTestScripts(XmlNode testStageNode)
        {
            if (testStageNode == null)
                return;

            XmlNodeList scripts = testStageNode.SelectNodes("script");

            if (scripts != null)
            {
                IResourceBundleService bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();

                // Execute scripts by bundle entry value.  We can't use the resource against the service
                // because the Startup and Teardown scripts are not resources;  we need to use the physical
                // bundle entry to load and execute them.
                foreach (XmlNode node in scripts)
                {
                    string entryValue = node.GetAttributeValue<string>("value");
                    // Entries are read directly from the bundle storage, because test stage
                    // scripts are not resources. The bytes are decoded as UTF-8.
                    byte[] data = bundleService.ActiveBundle.Storage.GetEntryContent( entryValue );
                    string script = Encoding.UTF8.GetString(data);
                    ExecuteChunk(script);
                }
            }
        }

        private bool WaitForSafeShutDown()
        {
            ErrorList errors = new ErrorList();

            try
            {
                DateTime start = DateTime.Now;
                ManualResetEvent waitEvent = new ManualResetEvent(false);

                IKernelExtensionService kernelService = ServiceLocator.Instance.GetService<IKernelExtensionService>();

                // Readiness is polled every 15 seconds for up to five minutes, which is about 20
                // checks.
                do
                {
                    if (kernelService.CanSwitch(out errors) == true)
                        break;

                    LogHelper.Instance.Log("Unsafe for shut down; wait for 15 seconds before next check.");
                    waitEvent.WaitOne(15000);

                } while ((DateTime.Now - start).TotalMinutes < 5);

                // A check that succeeds at exactly the five minute mark is still reported as a
                // timeout, because the elapsed time is tested again here.
                if ((DateTime.Now - start).TotalMinutes >= 5)
                {
                    LogHelper.Instance.Log("Unsafe for shut down timed out unsuccessfully.");
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, such as the extension service being missing, counts as not safe
                // to shut down.
                return false;
            }

            return true;
        }

    }
}
