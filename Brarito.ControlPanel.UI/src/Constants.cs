/*
 * Holds string constants grouped by category: the name of one theme and the names of three user
 * controls, which callers reach through the nested classes.
 */
namespace Brarito.ControlPanel.UI
{
    public class Constants
    {
        public class ThemeNames
        {
            public const string BraritoClassic = "Brarito Classic";
        }

        public class ControlNames
        {
            public const string ControlPanelView = "ControlPanelViewUserControl";
            public const string CloseKioskView = "CloseKioskViewUserControl";
            public const string DisplayView = "DisplayViewUserControl";
        }
    }
}
