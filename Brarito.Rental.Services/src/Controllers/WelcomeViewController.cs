/*
 * Sets up the welcome screen. It finds the welcome control by name, gives it a new
 * WelcomeViewModel whose help and start events lead to other views, and asks WPF to re-check
 * command states.
 */
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using System.Windows;
using System.Windows.Input;

namespace Brarito.Rental.Services.Controllers
{
    public class WelcomeViewController
    {
        public static void ConfigureView()
        {
            FrameworkElement element = GetUserControl();
            if (element != null)
            {
                element.DataContext = GetModel();
            }
            // This runs even when the control is not found, so commands are always re-queried.
            CommandManager.InvalidateRequerySuggested();
        }

        private static FrameworkElement GetUserControl()
        {
            // Looks the control up by the welcome view control's name.
            var actor = ActorFunctions.GetActor("WelcomeViewUserControl");
            return actor?.WPFFrameworkElement;
        }

        private static object GetModel()
        {
            var welcomeViewModel = new WelcomeViewModel();
            // Each ConfigureView builds a new model subscribed to these static handlers.
            welcomeViewModel.NavigateHelp += OnNavigateHelp;
            welcomeViewModel.NavigateStart += OnNavigateStart;
            return welcomeViewModel;
        }

        private static void OnNavigateHelp()
        {
            OrchestrationService.ViewShow("help_view");
        }

        private static void OnNavigateStart(bool isSpanish, bool isAda)
        {
            if (isSpanish)
            {
                // Switches to whatever culture GetOtherCulture returns before the start view is
                // shown.
                OrchestrationService.SetCulture(OrchestrationService.GetOtherCulture());
            }
            if (isAda)
            {
                // Only turns ADA mode on; nothing here turns it off.
                ApplicationState.Instance.IsADAAccessible = true;
            }

            OrchestrationService.ViewShow("start_view");
        }
    }
}
