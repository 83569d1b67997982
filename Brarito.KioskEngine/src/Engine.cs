using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.FraudServices.Proxy;
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskDataServices.Proxy;
using Brarito.KioskDataServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Debugger;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Kernel;
using Brarito.Lua;

namespace Brarito.KioskEngine
{
    /// <summary>
    /// The engine application: its services in ServiceLocator, the kernel extensions and kernels, and the run of a
    /// Lua script with the callbacks and timers that follow it.
    /// </summary>
    public sealed class Engine : IEngineApplication
    {
        private readonly CallbackService m_callbacks = new CallbackService();
        private readonly TimerService m_timers;
        private readonly SchedulerService m_scheduler;
        private readonly KernelExtensionService m_extensions = new KernelExtensionService();
        private volatile bool m_shutDown;
        private volatile bool m_startApplication;
        private volatile bool m_applicationRunning;

        private Engine(string dataPath)
        {
            RunningPath = AppDomain.CurrentDomain.BaseDirectory;
            DataPath = dataPath;
            m_timers = new TimerService(m_callbacks);
            m_scheduler = new SchedulerService(m_callbacks);
        }

        /// <summary>
        /// The kernel extension hosts in the build, loaded in this order; one line each.
        /// </summary>
        private static IEnumerable<IKernelExtensionHost> CreateExtensionHosts()
        {
            return new IKernelExtensionHost[]
            {
                new Brarito.UpdateServices.KernelExtension.UpdateServicesHost(),
                new Brarito.BrokerServices.KernelExtension.BrokerServicesHost(),
                new Brarito.HardwareServices.KernelExtension.HardwareServicesHost(),
                new Brarito.KioskServices.KernelExtension.KioskServicesHost(),
            };
        }

        /// <summary>
        /// The kernels that no extension host registers, one line each; the core kernel (003) registers itself.
        /// </summary>
        private static readonly Dictionary<Assembly, string> Kernels = new Dictionary<Assembly, string>
        {
            { typeof(Brarito.Rental.Kernel.SessionFunctions).Assembly, "Rental" },
        };

        public string DataPath { get; }
        public string RunningPath { get; }
        public bool AppStarting { get; private set; }

        public bool CanRestart()
        {
            return EnvironmentFunctions.CanRestart();
        }

        public bool CanShutDown()
        {
            return EnvironmentFunctions.CanShutdown();
        }

        public void ThreadSafeHostUpdate(MethodInvoker update)
        {
            m_callbacks.EnqueueCallback(new ActionCallback("ThreadSafeHostUpdate", () => update()));
        }

        public void FlagForSafeShutdown()
        {
            EnvironmentFunctions.FlagForSafeShutdown();
        }

        /// <summary>
        /// Ends the run loop.
        /// </summary>
        public void ShutDown()
        {
            m_shutDown = true;
        }

        /// <summary>
        /// Registers the engine services, starts the kernel and loads the kernel extensions (PreLoad, Load,
        /// Reset, Activate) and the kernels' Lua functions; with serveApi, starts the engine API (028).
        /// </summary>
        public static Engine Start(string dataPath, bool serveApi = false)
        {
            var engine = new Engine(dataPath) { AppStarting = true };
            Directory.CreateDirectory(dataPath);
            var macros = new MacroService();
            macros["RunningPath"] = engine.RunningPath;
            macros["EngineVersion"] = typeof(Engine).Assembly.GetName().Version.ToString();
            // The engine's own name and version until a bundle is activated.
            macros["ProductName"] = AssemblyInfoHelper.GetProductName(typeof(Engine).Assembly);
            macros["ProductVersion"] = macros["EngineVersion"];

            ServiceLocator locator = ServiceLocator.Instance;
            locator.AddService(typeof(IEngineApplication), engine);
            locator.AddService(typeof(ICallbackService), engine.m_callbacks);
            locator.AddService(typeof(ITimerService), engine.m_timers);
            locator.AddService(typeof(ISchedulerService), engine.m_scheduler);
            locator.AddService(typeof(IKernelExtensionService), engine.m_extensions);
            locator.AddService(typeof(IMacroService), macros);
            locator.AddService(typeof(IDataStoreService), new DataStoreService(dataPath));
            locator.AddService(typeof(IQueueService), new QueueService(dataPath));
            var machineSettings = new MachineSettingsStore(dataPath);
            var userSettings = new UserSettingsStore(dataPath);
            locator.AddService(typeof(IMachineSettingsStore), machineSettings);
            locator.AddService(typeof(IUserSettingsStore), userSettings);
            // The kiosk's state (maintenance mode, stand-alone...) that the kernel extensions' processors read.
            locator.AddService(typeof(Brarito.Rental.Model.IApplicationState), Brarito.Rental.Services.ApplicationState.Instance);
            locator.AddService(typeof(IEnvironmentNotificationService), new EnvironmentNotificationService(engine.m_callbacks, machineSettings, userSettings));
            locator.AddService(typeof(IDataCacheService), new DataCacheService(dataPath));
            locator.AddService(typeof(IBitmapCacheService), new BitmapCacheService());
            locator.AddService(typeof(IScreenService), new ScreenService());
            locator.AddService(typeof(ISecurityService), new SecurityService(dataPath));
            locator.AddService(typeof(IRenderingService), new RenderingService());
            locator.AddService(typeof(IStyleSheetService), new StyleSheetService());
            locator.AddService(typeof(IFontCacheService), new FontCacheService());
            locator.AddService(typeof(IInputService), new InputService());
            locator.AddService(typeof(ITweenService), new TweenService());
            locator.AddService(typeof(IScreenSaverService), new ScreenSaverService());
            locator.AddService(typeof(ISoundService), new SoundService());
            locator.AddService(typeof(ITextToSpeechService), new TextToSpeechService());
            locator.AddService(typeof(IKernelFunctionRegistryService), KernelFunctionRegistryService.Instance);
            locator.AddService(typeof(IDebugService), new DebugService());
            locator.AddService(typeof(IPreferenceService), new PreferenceService());
            locator.AddService(typeof(IViewService), new ViewService(engine.m_callbacks));
            locator.AddService(typeof(IThemeService), new ThemeService());
            locator.AddService(typeof(IIdleTimerService), new IdleTimerService(engine.m_callbacks));
            locator.AddService(typeof(IKernelHelperService), new KernelHelperService());
            // The rental application: its setup (kernel.setup_the_rental_application) registers its services.
            locator.AddService(typeof(Brarito.Rental.Model.IBraritoRental), new Brarito.Rental.Services.BraritoRentalService());
            locator.AddService(typeof(IShoppingSessionService), new ShoppingSessionService());
            ResourceBundleService.Instance.BundlesPath = Path.Combine(dataPath, "Bundles");
            ResourceBundleService.Instance.Activated += bundle => engine.m_startApplication = true;
            locator.AddService(typeof(IResourceBundleService), ResourceBundleService.Instance);

            locator.AddService(typeof(IKioskSessionJsonAnalyticsService), KioskSessionJsonAnalyticsService.Instance);

            var errors = KernelService.Instance.Initialize();
            errors.AddRange(engine.m_extensions.Load(CreateExtensionHosts()));
            errors.AddRange(KernelFunctionRegistryService.Instance.Reset());
            foreach (var kernel in Kernels)
                KernelFunctionRegistryService.Instance.RegisterKernelFunctions(kernel.Key, kernel.Value);
            errors.AddRange(engine.m_extensions.Reset());
            KernelService.Instance.RegisterFunctions(KernelFunctionRegistryService.Instance.GetKernelFunctions());
            errors.AddRange(engine.m_extensions.Activate());
            errors.ToLogHelper();
            if (serveApi)
            {
                // The engine API (028) on the configuration's KioskEngineApiServiceBaseUrl: its settings are read
                // here, before the rental application's setup registers the same instance.
                locator.AddService(typeof(Brarito.Rental.Model.IConfiguration), Brarito.Rental.Services.Configuration.Configuration.Instance);
                var api = new API.APIService();
                locator.AddService(typeof(IApiService), api);
                api.Initialize();
            }
            // The fraud (002) and kiosk-data (027) proxies take their queue messages once created and active; the fraud
            // services read the configuration's AWS switch when made active.
            locator.AddService(typeof(IUploadDiscImageService), UploadDiscImageService.Instance);
            UploadDiscImageService.Instance.IsActive = true;
            locator.AddService(typeof(IBarcodeTrackingService), BarcodeTrackingService.Instance);
            BarcodeTrackingService.Instance.IsActive = true;
            engine.AppStarting = false;
            return engine;
        }

        /// <summary>
        /// Runs the script file, or with none the default bundle's application, then the callbacks and timers on this
        /// thread until the engine is shut down or, while no bundle is the running application, nothing is left to
        /// run; a bundle activated meanwhile becomes the running application. Returns 0, or 1 after a script error, which is written to error with
        /// its chunk, line and message.
        /// </summary>
        public int Run(string scriptFile, TextWriter error)
        {
            // The engine's form is open while the scripts run (the kernel's mouse functions read the first open form).
            using (var form = new Form { ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(-10, -10), Size = new Size(1, 1) })
            {
                form.Show();
                try
                {
                    if (scriptFile != null)
                        KernelService.Instance.ExecuteFunction("dofile", scriptFile);
                    else
                        ResourceBundleService.Instance.ActivateDefaultBundle();
                    RunLoop(form);
                    return 0;
                }
                catch (LuaException e)
                {
                    error.WriteLine(Describe(e));
                    return 1;
                }
            }
        }

        /// <summary>
        /// Makes the active bundle the running application: the kernel's Lua runtime anew, with the kernels'
        /// functions and without the timers and callbacks of the application before, then the bundle's startup
        /// script (its resource "startup").
        /// </summary>
        private void StartApplication()
        {
            m_startApplication = false;
            m_applicationRunning = true;
            m_timers.Reset();
            m_callbacks.Flush();
            KernelService.Instance.Reset();
            KernelService.Instance.RegisterFunctions(KernelFunctionRegistryService.Instance.GetKernelFunctions());
            if (KernelService.Instance.LoadStartupScript("startup"))
                KernelService.Instance.ExecuteApplication();
            else
                LogHelper.Instance.Log("The bundle {0} has no startup script.", ResourceBundleService.Instance.CurrentBundleName);
        }

        /// <summary>
        /// A message loop around the engine's hidden form, so that Application.Exit (kernel.applyunsafeshutdown) ends
        /// it: Exit closes the form, and no callback runs after that.
        /// </summary>
        private void RunLoop(Form form)
        {
            if (form.IsDisposed)
                return;
            Exception failure = null;
            bool exitCalled = false;
            using (var pump = new Timer { Interval = 1 })
            {
                form.FormClosing += (o, e) => exitCalled |= e.CloseReason == CloseReason.ApplicationExitCall;
                pump.Tick += (o, e) =>
                {
                    try
                    {
                        if (!exitCalled && m_startApplication)
                            StartApplication();
                        while (!exitCalled && m_callbacks.RunNext())
                        {
                        }
                    }
                    catch (Exception ex) when (ex.GetBaseException() is MissingMemberException || ex.GetBaseException() is TypeLoadException)
                    {
                        // A callback (a view's timer or button action) reaching a WPF member or type that Mono lacks.
                        LogHelper.Instance.Log("A callback needs WPF, which this runtime lacks: " + ex.GetBaseException().Message);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    // Timers and jobs queue their callback before they stop: they are asked first, so that none is missed.
                    // A bundle made the running application stays up until it is shut down.
                    if (!exitCalled && (failure != null || m_shutDown || !(m_applicationRunning || m_startApplication || m_timers.HasRunningTimers || m_scheduler.HasPendingJobs || m_callbacks.HasPending)))
                    {
                        pump.Stop();
                        form.Close();
                    }
                };
                pump.Start();
                Application.Run(form);
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static string Describe(LuaException e)
        {
            var script = e as LuaScriptException;
            bool fromNet = script != null && script.IsNetException;
            var error = LuaError.FromString(fromNet ? script.Source : e.Message);
            if (error.LineNumber == null)
                return "Script error: " + error.RawMessage;
            return string.Format("Script error in {0} at line {1}: {2}", error.ChunkName, error.LineNumber,
                fromNet ? script.InnerException?.Message : error.Message);
        }
    }
}
