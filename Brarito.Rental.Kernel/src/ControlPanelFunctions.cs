/*
 * Connects scripts to the control panel. One function records the signed-in user name on the
 * control panel service and does nothing if that service is absent. The other registers the rental
 * view definitions before asking the control panel UI to show its login screen.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Services;
using Brarito.Rental.UI.Models;
using Container = Brarito.Core.ServiceLocator;
using UiFunctions = Brarito.ControlPanel.UI.ControlPanelFunctions;

namespace Brarito.Rental.Kernel
{
    public static class ControlPanelFunctions
    {
        [KernelFunction(Name = "kernel.update_user_name")]
        internal static void UpdateUserName(string userName)
        {
            var cp = Container.Instance.GetService<IControlPanelService>();
            if (cp != null) { cp.LoggedInUser = userName; }
        }

        [KernelFunction(Name = "kernel.showlogin")]
        internal static void ShowLogin()
        {
            OrchestrationService.RegisterViewDefinitions();
            UiFunctions.ShowLogin();
        }
    }
}
