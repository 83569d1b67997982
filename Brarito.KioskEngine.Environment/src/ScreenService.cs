using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The kiosk application's screens: closing the application takes every view off the view stack.
    /// </summary>
    public class ScreenService : IScreenService
    {
        public void CloseKioskApplication()
        {
            IViewService views = ServiceLocator.Instance.GetService<IViewService>();
            while (views != null && views.ViewStackCount > 0)
                views.Pop();
        }
    }
}
