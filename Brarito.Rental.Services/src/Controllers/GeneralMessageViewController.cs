/*
 * Binds a general message model to the current view's user control and logs its text. It suspends
 * the idle timer named "idle_timer" on entry, or resumes it on leaving, when the model's flags ask
 * for it.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers
{
    public class GeneralMessageViewController : BaseViewController
    {
        public static void ConfigureMessageView(GeneralMessageViewModel messageViewModel)
        {
            var fe = GetViewUserControl();
            // With no user control, nothing happens, not even the timer suspend.
            if (fe != null)
            {
                fe.DataContext = messageViewModel;
                LogHelper.Instance.Log($"GeneralMessageView Message: {messageViewModel?.MessageText}");
                if (messageViewModel?.DisableIdleTimerOnEnter == true)
                {
                    var idleTimer = ServiceLocator.Instance.GetService<IIdleTimerService>()?.GetIdleTimer("idle_timer");
                    idleTimer?.Suspend();
                }
            }
        }

        public static void LeaveMessageView(GeneralMessageViewModel messageViewModel)
        {
            // Leaving needs no user control, and it resumes the timer whether or not entry
            // suspended it.
            if (messageViewModel?.EnableIdleTimerOnLeave == true)
            {
                var idleTimer = ServiceLocator.Instance.GetService<IIdleTimerService>()?.GetIdleTimer("idle_timer");
                idleTimer?.Resume();
            }
        }
    }
}
