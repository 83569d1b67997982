using System.Windows.Input;

namespace Brarito.KioskEngine.PreferenceManager
{
    /// <summary>
    /// The commands a page's header raises to the preference manager's window.
    /// </summary>
    public static class PreferenceManagerCommands
    {
        /// <summary>
        /// Shows the page that raised it in a window of its own.
        /// </summary>
        public static readonly RoutedUICommand PopOutCommand = new RoutedUICommand("Pop Out", "PopOut", typeof(PreferenceManagerCommands));
    }
}
