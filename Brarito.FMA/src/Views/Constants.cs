/*
 * Names shared by the view definitions and controllers. ViewNames are the keys the orchestration
 * service navigates by, ControlNames name the control each view shows, and ThemeNames holds a
 * theme's display name.
 */
namespace Brarito.FMA.Views
{
    public class Constants
    {
        public class ViewNames
        {
            /// <summary>
            /// Some controllers repeat these strings as literals, so a change here must be made
            /// there too.
            /// </summary>
            public const string SelectPlanogramView = "select_planogram_view";
            public const string ShowPlanogramView = "show_planogram_view";
            public const string FmaPopupMessageView = "fma_popup_message_view";
            public const string MainMenuView = "main_menu_view";
        }

        public class ControlNames
        {
            public const string SelectPlanogramView = "SelectPlanogramView";
            public const string ShowPlanogramView = "ShowPlanogramView";
            public const string FmaPopupMessageView = "FmaPopupMessageView";
            public const string MainMenuView = "MainMenuView";
        }

        public class ThemeNames
        {
            public const string BraritoClassic = "Brarito Classic";
        }
    }
}
