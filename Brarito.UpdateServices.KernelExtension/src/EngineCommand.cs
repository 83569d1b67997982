/*
 * Handles the "engine" IPC command group, whose forms are ping, shutdown, load-control-panel and
 * reset-bundle. Each handler looks up the services it needs through ServiceLocator on every call
 * and holds no state between calls. Shutdown, load-control-panel and reset-bundle first check with
 * the engine application whether the action is allowed now. If a service is not registered, they
 * log that and do nothing else. Any exception is written to the log and is not passed back to the
 * caller.
 */
using System;
using Brarito.IPC.Framework;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;

namespace Brarito.UpdateServices.KernelExtension
{
    [Brarito.IPC.Framework.Command("engine")]
    public class EngineCommand
    {
        [CommandForm(Name="ping")]
        [Brarito.Core.Usage("engine ping")]
        public void Ping(CommandContext context)
        {
        }

        [CommandForm(Name="shutdown")]
        [Brarito.Core.Usage("engine shutdown")]
        public void ShutDown(CommandContext context) {
            try {
                LogHelper.Instance.Log("Engine Command: ShutDownEngine");
                // A null result means no engine application is registered. That case is logged
                // below and nothing else happens.
                IEngineApplication engine = ServiceLocator.Instance.GetService<IEngineApplication>();
                if(engine != null) {
                    // When the engine says it can't shut down now, it is only flagged. What
                    // happens to that flag later is up to the engine implementation.
                    if(engine.CanShutDown()) {
                        engine.ShutDown();
                    }
                    else {
                        engine.FlagForSafeShutdown();
                    }
                } else {
                    LogHelper.Instance.Log("Unable to locate EngineApplication service");
                }
            } catch(Exception exc) {
                LogHelper.Instance.Log("Error in EngineCommand ShutDownEngine.", exc);
            }
        }

        [CommandForm(Name="load-control-panel")]
        [Brarito.Core.Usage("engine load-control-panel")]
        public void LoadControlPanel(CommandContext context) {
            try {
                LogHelper.Instance.Log("Engine Command: load-control-bundle");
                IEngineApplication engine = ServiceLocator.Instance.GetService<IEngineApplication>();
                if(engine != null) {
                    // The bundle is activated only when the engine reports that a restart is
                    // allowed. Otherwise the refusal is logged.
                    if(engine.CanRestart()) {
                        LogHelper.Instance.Log("Loading Control Panel Bundle...");
                        var bundleSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
                        if(bundleSvc != null) {
                            // Passes the bundle name and the "*" argument to the bundle service
                            // exactly as written here.
                            bundleSvc.Activate("Control Panel Application", "*");
                        }
                        else {
                            LogHelper.Instance.Log("Unable to locate ResourceBundle service");
                        }
                    }
                    else {
                        LogHelper.Instance.Log("CanRestart() Returned False; Not Restarting Bundle.");
                    }
                } else {
                    LogHelper.Instance.Log("Unable to locate EngineApplication service");
                }
            } catch(Exception exc) {
                LogHelper.Instance.Log("Error in EngineCommand ResetBundle.", exc);
            }
        }

        [CommandForm(Name="reset-bundle")]
        [Brarito.Core.Usage("engine reset-bundle")]
        internal static void ResetBundle(string[] parms) {
            try {
                LogHelper.Instance.Log("Engine Command: reset-bundle");
                IEngineApplication engine = ServiceLocator.Instance.GetService<IEngineApplication>();
                if(engine != null) {
                    // This uses the same CanRestart gate as load-control-panel.
                    if(engine.CanRestart()) {
                        LogHelper.Instance.Log("Resetting Bundle...");
                        var bundleSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
                        if(bundleSvc != null) {
                            // Unlike Activate, Restart is called with no bundle name.
                            bundleSvc.Restart();
                        }
                        else {
                            LogHelper.Instance.Log("Unable to locate ResourceBundle service");
                        }
                    }
                    else {
                        LogHelper.Instance.Log("CanRestart() Returned False; Not Restarting Bundle.");
                    }
                } else {
                    LogHelper.Instance.Log("Unable to locate EngineApplication service");
                }
            } catch(Exception exc) {
                LogHelper.Instance.Log("Error in EngineCommand ResetBundle.", exc);
            }
        }
    }
}
