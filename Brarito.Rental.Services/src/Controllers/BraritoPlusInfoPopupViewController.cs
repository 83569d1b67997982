/*
 * Sets up the Brarito+ info popup. The configure method fills a new view model with resource
 * strings, hooks its close event and sets it as the view's DataContext. The close handler records
 * the button press and navigates back.
 */
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Fills the Brarito+ info popup from localized resources and closes it with a back navigation.
    /// </summary>
    public class BraritoPlusInfoPopupViewController : BaseViewController
    {
        /// <summary>
        /// Does nothing when no view user control is found. Each call creates a fresh model with
        /// its own single close subscription.
        /// </summary>
        public static void ConfigureBraritoPlusInfoPopupView()
        {
            FrameworkElement view = GetViewUserControl();
            if (view != null)
            {
                BraritoPlusInfoPopupViewModel model = new BraritoPlusInfoPopupViewModel();
                model.Header = Resources.brarito_plus_info_header;
                model.DescriptionLine1 = Resources.brarito_plus_info_description_line1;
                model.DescriptionLine2 = Resources.brarito_plus_info_description_line2;
                model.DescriptionLine3 = Resources.brarito_plus_info_description_line3;
                model.Note = Resources.brarito_plus_info_note;
                model.CloseButtonText = Resources.brarito_plus_info_close_button_text;
                model.OnCloseButtonClicked += BraritoPlusInfoPopupViewModel_OnCloseButtonClicked;

                view.DataContext = model;
            }
        }

        /// <summary>
        /// Processes the hit first, then logs the analytics event, which is skipped when
        /// AnalyticsService is null, and finally goes back one view.
        /// </summary>
        private static void BraritoPlusInfoPopupViewModel_OnCloseButtonClicked()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("BraritoPlusInfoPopupClose");
            OrchestrationService.ViewGoBackSafe("BraritoPlusInfoPopupViewController close");
        }
    }
}
