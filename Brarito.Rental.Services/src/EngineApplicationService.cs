/*
 * Handles a remote request to shut down the running engine. PerformShutdown returns the current
 * process id right away. About 100 ms later, on a background task, it either shuts the engine down
 * or flags it to shut down after the current transaction, depending on what CanShutDown reports.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.EngineApplication;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Brarito.Rental.Services
{
    public class EngineApplicationService : IEngineApplicationService
    {
        /// <summary>
        /// The engine is looked up in the service locator on every access, so the background task
        /// finds it when the task runs, not when the request arrives.
        /// </summary>
        private IEngineApplication EngineApplication => ServiceLocator.Instance.GetService<IEngineApplication>();
        public int ProcessId => Process.GetCurrentProcess().Id;

        public PerformShutdownResponse PerformShutdown()
        {
            try
            {
                var id = ProcessId;
                // The task is not awaited, so the response below is built without waiting for the
                // shutdown, and exceptions thrown inside the task never reach the catch block.
                Task.Run(async () =>
                {
                    // Add a delay to allow the REST response to finish being sent to whover called us
                    await Task.Delay(100);

                    if( EngineApplication.CanShutDown() )
                    {
                        LogHelper.Instance.Log("EngineApplicationService.PerformShutdown shutting down KE.");
                        EngineApplication.ShutDown();
                    }
                    else
                    {
                        LogHelper.Instance.Log("EngineApplicationService.PerformShutdown flagging KE for safe shutdown."); // We don't want to force on the user; just flag us to shutdown whenever the next transaction ends
                        EngineApplication.FlagForSafeShutdown();
                    }
                });
                LogHelper.Instance.Log($"EngineApplicationService.PerformShutdown attempting to shutdown KE. ProcessId={id}");
                return new PerformShutdownResponse { ProcessId = id };
            }
            catch( Exception ex )
            {
                var message = "An unhandled exception occurred while requesting shutdown.";
                LogHelper.Instance.LogException(message, ex);
                return new PerformShutdownResponse { Error = message + ". Exception -> " + ex.Message };
            }
        }
    }
}
