/*
 * Finds the nearest Window among an element's logical ancestors by following Parent links. It
 * returns null on reaching the root or a parent that is not a FrameworkElement, and the starting
 * element itself is never tested.
 */
using System.Windows;

namespace Brarito.KioskEngine.PreferenceManager.Controls
{
    public static class ControlUtilities
    {
        public static Window GetParentWindow(this FrameworkElement element)
        {
            Window parentWindow = null;

            FrameworkElement frameworkElement = element;
            while (parentWindow == null && frameworkElement?.Parent != null)
            {
                frameworkElement = frameworkElement.Parent as FrameworkElement;

                if (frameworkElement is Window)
                {
                    parentWindow = frameworkElement as Window;
                }
            }

            return parentWindow;
        }
    }
}
