/*
 * Sets up the return screen and records its ad when the screen is left. ConfigureReturnView pauses
 * the idle timer, builds a view model of localized text, touchless-banner state and an optional
 * screen ad, binds it to the view's control, and starts the ad impression. OnLeave later finds
 * that same view model by the view frame's id and records its impression. The ad is looked up only
 * when ADA accessibility mode is off. The banner text depends on the card reader and the
 * contactless setting.
 */
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.Controllers;
using Brarito.KioskEngine.ComponentModel.DisplayControl;
using Brarito.KioskEngine.ComponentModel.TouchControl;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.Diagnostics;
using Brarito.Rental.Model.Transaction;
using Brarito.Rental.Services.KioskClientService.Ads;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows;
using System.Windows.Controls;
namespace Brarito.Rental.Services.Controllers
{
    public class ReturnViewController : BaseViewController
    {
        public static void ConfigureReturnView()
        {
            // The idle timer is suspended before the control check, so it is suspended whether or
            // not a view model ends up bound.
            OrchestrationService.SuspendIdleTimer("idle_timer");
            if (!(GetViewUserControl() is FrameworkElement userControl))
            {
                LogHelper.Instance.Log("user control is not of type ReturnViewUserControl");
            }
            else
            {
                OrchestrationService.SetCurrentUICulture();
                IAd ad = null;
                // In ADA mode, or when no ad service is registered, the ad stays null, which
                // collapses the ad image and leaves AdImpression null.
                if (!ApplicationState.IsADAAccessible)
                    ad = ServiceLocator.Instance.GetService<IAdService>()?.GetScreenAd(AdLocation.ReturnView);
                IConfiguration service = ServiceLocator.Instance.GetService<IConfiguration>();
                ReturnViewModel vm = new ReturnViewModel
                {
                    MessageText = Resources.disc_return_message,
                    Bullet1Text = Resources.return_bullet_1,
                    Bullet2Text = Resources.return_bullet_2,
                    TouchlessBannerVisibility = Rental.Services.Session.Session.Instance.IsInZeroTouchMode && service.ZeroTouchPickupEnabled ? Visibility.Visible : Visibility.Collapsed,
                    TouchlessBannerHeaderText = Resources.return_touchless_banner_title,
                    TouchlessBannerMessageText = ReturnViewController.GetTouchlessBannerMessageText(),
                    AdImageSource = (object)ad?.Image,
                    AdImageVisibility = ad != null ? Visibility.Visible : Visibility.Collapsed,
                    AdImpression = (IAdImpression)(ad == null ? (AdImpression)null : new AdImpression()
                    {
                        Ad = ad,
                        AdLocation = AdLocation.ReturnView
                    })
                };
                userControl.DataContext = vm;
                // The impression is started only after the view model is bound, because OnLeave
                // records the impression it reads back from that view model.
                IAdImpression adImpression = vm.AdImpression;
                adImpression?.Start();
            }
        }
        public static void OnLeave(IViewFrameInstance viewFrameInstance)
        {
            // If no view model is found or it has no ad, the null-conditional passes null to
            // RecordAdImpression.
            BaseViewController.RecordAdImpression(BaseViewController.GetViewModel<ReturnViewModel>(viewFrameInstance.Id)?.AdImpression);
        }
        private static string GetTouchlessBannerMessageText()
        {
            ITrackDataService service = ServiceLocator.Instance.GetService<ITrackDataService>();
            // A missing track-data service is treated like an older reader, so both give the swipe
            // message.
            if (service == null || service.IsOlderReader)
                return Resources.return_touchless_banner_swipe_message;
            // For newer readers, the contactless message is used when zero-touch contactless is
            // enabled; otherwise the insert message is used.
            return !ServiceLocator.Instance.GetService<IConfiguration>().ZeroTouchContactlessEnabled ? Resources.return_touchless_banner_insert_message : Resources.return_touchless_banner_contactless_message;
        }
    }
}
