/*
 * Binds the popup message view to a PopupMessageViewModel built from the entry parameters, and
 * routes its Continue command to the caller's ContinueAction.
 */
using System.Windows;
using Brarito.FMA.Models;
using Brarito.Rental.UI;

namespace Brarito.FMA.Controllers
{
    public class PopupMessageViewController : BaseViewController
    {
        public static void ConfigureView(PopupMessageViewParameters parameters)
        {
            var userControl = GetViewUserControl();
            // A control that already holds a PopupMessageViewModel keeps it, so new text and a new
            // action apply only when none is bound.
            var viewModel = GetViewModel();
            if (viewModel == null)
            {
                viewModel = new PopupMessageViewModel();
                viewModel.MessageText = parameters.MessageText;

                viewModel.ContinueCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), parameters.ContinueAction);
            }

            userControl.DataContext = viewModel;
        }

        private static PopupMessageViewModel GetViewModel()
        {
            var userControl = GetViewUserControl();
            return userControl?.DataContext as PopupMessageViewModel;
        }
    }
}
