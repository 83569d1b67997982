using Brarito.FMA.Models;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Planogram;
using Brarito.Rental.Services;
using Brarito.Rental.UI;
using System.Windows;

namespace Brarito.FMA.Controllers
{
    public class ShowPlanogramViewController : BaseViewController
    {
        /// <summary>
        /// The selected planogram is read before the view model is checked; it is applied to the
        /// view model on every call when one is selected.
        /// </summary>
        public static void ConfigureView( )
        {
            var svc = Brarito.Core.ServiceLocator.Instance.GetService<IKioskClientService>();

            var planogramSvc = svc?.Planogram;
            var p = planogramSvc?.GetSelectedPlanogram();

            var userControl = GetViewUserControl();
            var viewModel = GetViewModel();
            // The view model is built once and reused; the selected plan is applied to it below.
            if (viewModel == null)
            {
                viewModel = new ShowPlanogramViewModel();
                viewModel.CloseCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () =>
                {
                    CloseButtonClickedAction();
                });
                // The scaling commands capture this view model instance and set its dependency
                // property via the dispatcher.
                viewModel.FitWidthCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () =>
                {
                    viewModel.DocumentScaling = Brarito.Controls.DocumentScaling.FitWidth;
                });
                viewModel.FitHeightCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () =>
                {
                    viewModel.DocumentScaling = Brarito.Controls.DocumentScaling.FitHeight;
                });
                viewModel.DefaultScaleCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () =>
                {
                    viewModel.DocumentScaling = Brarito.Controls.DocumentScaling.Default;
                });
                
            }

            // planogramSvc is non-null whenever p is non-null.
            if (p != null)
            {
                viewModel.Name = p.Name;
                viewModel.StartDate = p.StartDate;
                viewModel.FileType = p.GetFileType();
                viewModel.DocumentScaling = Brarito.Controls.DocumentScaling.Default;
                // Only XPS and TEXT load content; any other file type leaves both document
                // properties cleared.
                viewModel.XpsDocumentSource = null;
                viewModel.rtfDocument = null;
                if (viewModel.FileType == FileType.XPS)
                {
                    viewModel.XpsDocumentSource = planogramSvc.GetXpsDocumentSource();
                }
                else if (viewModel.FileType == FileType.TEXT)
                {
                    viewModel.rtfDocument = planogramSvc.GetRtfDocument();
                }
            }

            userControl.DataContext = viewModel;
            
        }

        /// <summary>
        /// Unlike the other controllers, this assumes the user control exists.
        /// </summary>
        private static ShowPlanogramViewModel GetViewModel()
        {
            var userControl = GetViewUserControl();
            return userControl.DataContext as ShowPlanogramViewModel;
        }

        private static void CloseButtonClickedAction()
        {
            OrchestrationService.ViewGoBackSafe(Views.Constants.ViewNames.ShowPlanogramView);
        }
    }
}
