/*
 * Shows the selected planogram document, building a new view model on each entry with the
 * planogram's name, start date and file type, the document itself, and commands to close, pick
 * another and change scaling. Xps_V1 files are opened as an XpsDocument held in a static field and
 * passed as a fixed document sequence. Any other type is read whole into the RTF byte array. With
 * no planogram selected, the picker opens instead. LeaveView closes the package the entry opened.
 */
using Brarito.Controls;
using Brarito.Core;
using Brarito.FMA.Models;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Services;
using Brarito.Rental.UI;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;

namespace Brarito.FMA.Controllers
{
    public class ShowPlanogramViewController : BaseViewController
    {
        // The package stays open while the view is shown: its pages load from it as they are shown.
        private static XpsDocument _xpsDocument;

        public static void ConfigureView()
        {
            FrameworkElement view = GetViewUserControl();
            // The existing context survives only when no planogram is found, because any found
            // planogram replaces it.
            ShowPlanogramViewModel _viewModel = GetViewModel();

            // A missing service gives no planogram, so the chooser opens.
            Rental.Model.Planogram.Planogram planogram = ServiceLocator.Instance.GetService<IKioskClientService>()?.Planogram?.GetSelectedPlanogram();
            // A view model is built on each entry, so a planogram chosen since the last one is shown.
            if (planogram != null)
            {
                _viewModel = new ShowPlanogramViewModel();
                _viewModel.CloseCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), CloseButtonClickedAction);
                _viewModel.SelectCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), SelectPlanogram);
                _viewModel.Name = planogram.Name;
                _viewModel.StartDate = planogram.StartDate;
                _viewModel.FileType = planogram.FileType;

                // Each scaling command captures the model built on this entry, so it changes that
                // instance only.
                _viewModel.FitHeightCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => SetDocumentScaling(_viewModel, DocumentScaling.FitHeight));
                _viewModel.FitWidthCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => SetDocumentScaling(_viewModel, DocumentScaling.FitWidth));
                _viewModel.DefaultScaleCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => SetDocumentScaling(_viewModel, DocumentScaling.Default));

                if (planogram.FileType == Rental.Model.Planogram.FileType.Xps_V1)
                {
                    // Opened read-only from the planogram's folder joined with its file name.
                    _xpsDocument = new XpsDocument(Path.Combine(planogram.Path, planogram.Filename), FileAccess.Read);
                    _viewModel.XpsDocumentSource = _xpsDocument.GetFixedDocumentSequence();
                }
                else
                {
                    // The whole file is loaded into memory at once.
                    _viewModel.rtfDocument = System.IO.File.ReadAllBytes(Path.Combine(planogram.Path, planogram.Filename));
                }
            }
            else if (planogram == null)
            {
                // The control's DataContext is still set below to whatever model it already had.
                SelectPlanogram();
            }
            view.DataContext = _viewModel;
        }

        public static void LeaveView()
        {
            // With no package open only the field reset runs, so leaving an RTF planogram needs no
            // special case.
            _xpsDocument?.Close();
            _xpsDocument = null;
        }

        private static void SetDocumentScaling(ShowPlanogramViewModel viewModel, DocumentScaling scaleLevel)
        {
            viewModel.DocumentScaling = scaleLevel;
            // ProcessWPFHit also posts health activity, so a scaling press counts as a button
            // press.
            ProcessWPFHit();
        }

        private static void SelectPlanogram()
        {
            // This literal equals Constants.ViewNames.SelectPlanogramView; both must change
            // together.
            OrchestrationService.ViewShow("select_planogram_view");
        }

        private static void CloseButtonClickedAction()
        {
            // These literals equal the MainMenuView and ShowPlanogramView constants in
            // Constants.ViewNames.
            OrchestrationService.UnwindToSafe("main_menu_view", true, "show_planogram_view");
        }

        private static ShowPlanogramViewModel GetViewModel()
        {
            FrameworkElement view = GetViewUserControl();
            if (view != null)
            {
                return view.DataContext as ShowPlanogramViewModel;
            }
            return null;
        }
    }
}
