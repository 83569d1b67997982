using Brarito.Core;
using Brarito.FMA.Models;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services;
using Brarito.Rental.UI;

namespace Brarito.FMA.Controllers
{
    public class MainMenuViewController : BaseViewController
    {
        /// <summary>
        /// The planograms are shown by the show planogram view (on the selected one, else its chooser); closing leaves field maintenance for the default bundle.
        /// </summary>
        public static void ConfigureView()
        {
            var userControl = GetViewUserControl();
            if (userControl == null)
                return;
            userControl.DataContext = new MainMenuViewModel
            {
                SelectPlanogramCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => OrchestrationService.ViewShow(Views.Constants.ViewNames.ShowPlanogramView)),
                CloseCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => ServiceLocator.Instance.GetService<IResourceBundleService>()?.ActivateDefaultBundle())
            };
        }
    }
}
