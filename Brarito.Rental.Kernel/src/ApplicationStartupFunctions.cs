/*
 * Bridges script calls to named idle timers and to the rental application's startup.
 * CreateIdleTimer registers a timer with the idle timer service under a name. The initialize,
 * suspend, resume and stop calls fetch the timer again by that same name on every call, so the
 * name must match across calls. When the service or the named timer cannot be found, each of these
 * calls silently does nothing. The timeout getter reads from the orchestration service rather than
 * from any named timer.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Services;
using System;

namespace Brarito.Rental.Kernel
{
    public static class ApplicationStartupFunctions
    {
        [KernelFunction(Name = "kernel.create_idle_timer")]
        public static void CreateIdleTimer(string idleTimerName)
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            idleTimerService?.CreateIdleTimer(idleTimerName);
        }

        [KernelFunction(Name = "kernel.initialize_idle_timer")]
        public static void InitializeIdleTimer(string idleTimerName, int timeout, Action action)
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            var idleTimer = idleTimerService?.GetIdleTimer(idleTimerName);
            // Both the service and the timer lookup use null-conditional access, so an unknown
            // name ends the call here without an exception.
            idleTimer?.Initialize(timeout, action);
        }

        [KernelFunction(Name = "kernel.suspend_idle_timer")]
        public static void SuspendIdleTimer(string idleTimerName)
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            var idleTimer = idleTimerService?.GetIdleTimer(idleTimerName);            
            idleTimer?.Suspend();            
        }

        [KernelFunction(Name = "kernel.resume_idle_timer")]
        public static void ResumeIdleTimer(string idleTimerName)
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            var idleTimer = idleTimerService?.GetIdleTimer(idleTimerName);
            idleTimer?.Resume();
        }

        [KernelFunction(Name = "kernel.stop_idle_timer")]
        public static void StopIdleTimer(string idleTimerName)
        {
            var idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            var idleTimer = idleTimerService?.GetIdleTimer(idleTimerName);
            idleTimer?.Stop();
        }

        [KernelFunction(Name = "kernel.get_idle_timer_timeout")]
        public static int GetIdleTimerTimeout()
        {     
            // Takes no timer name, so it returns the single timeout held by the orchestration
            // service, whichever named timers exist.
            return OrchestrationService.GetIdleTimerTimeout();
        }

        /// <summary>
        /// Both entry points do nothing when no IBraritoRental is registered, so scripts get no
        /// signal that startup did not run.
        /// </summary>
        [KernelFunction(Name = "kernel.start_the_rental_application")]
        public static void StartTheRentalApplication()
        {
            var braritoRental = ServiceLocator.Instance.GetService<IBraritoRental>();
            braritoRental?.StartTheRentalApplication();
        }

        [KernelFunction(Name = "kernel.setup_the_rental_application")]
        public static void SetupTheRentalApplication()
        {
            var braritoRental = ServiceLocator.Instance.GetService<IBraritoRental>();
            braritoRental?.SetupTheRentalApplication();
        }
    }
}
