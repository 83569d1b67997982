/*
 * Builds the model for the please wait screen, binds it to the current view container with an
 * optional screen ad, and records that ad's impression when the view is left. ConfigureView stops
 * the idle timer and asks for an ad only when the kiosk is not in ADA-accessible mode. It starts
 * the impression after the model is bound, then hands the container to the caller's callback.
 * OnLeave finds the model again by frame id so the impression started here can be recorded.
 */
using System.Windows;

using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Services.KioskClientService.Ads;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Core;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// The please wait view controller
    /// </summary>
    public class PleaseWaitController : BaseViewController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "please_wait_view";

        /// <summary>
        /// Configure/load the please wait view
        /// </summary>
        /// <param name="parameters">The please wait view parameters</param>
        public static void ConfigureView(PleaseWaitParameters parameters)
        {
            var viewContainer = GetViewUserControl();

            if (viewContainer != null)
            {
                StopIdleTimer();
                SetCurrentUICulture();

                // The ad stays null in accessible mode or when no ad service is registered; the
                // image is then collapsed and AdImpression stays null, so no impression is
                // started.
                IAd? ad = null;
                if (!ApplicationState.IsADAAccessible)
                {
                    ad = ServiceLocator.Instance.GetService<IAdService>()?.GetScreenAd(AdLocation.PleaseWaitView);
                }
                var model = new PleaseWaitViewModel
                {
                    MessageText = parameters?.MessageText,
                    TitleText = Resources.just_a_sec_label,
                    AdImageSource = ad?.Image,
                    AdImageVisibility = ad != null ? Visibility.Visible : Visibility.Collapsed,
                    AdImpression = (ad == null) ? null : new AdImpression { Ad = ad, AdLocation = AdLocation.PleaseWaitView }
                };

                viewContainer.DataContext = model;
                model.AdImpression?.Start();

                // The callback runs after DataContext is set, so it sees the populated model; a
                // null parameters object skips it and leaves MessageText null.
                parameters?.CallbackAction?.Invoke(viewContainer);
            }
        }

        /// <summary>
        /// Leave the please wait view
        /// </summary>
        /// <param name="viewFrameInstance">The view frame interface</param>
        public static void OnLeave(IViewFrameInstance viewFrameInstance)
        {
            var pleaseWaitViewModel = GetViewModel<PleaseWaitViewModel>(viewFrameInstance.Id);
            RecordAdImpression(pleaseWaitViewModel?.AdImpression);
        }
    }
}
