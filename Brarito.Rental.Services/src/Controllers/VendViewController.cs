/*
 * Drives the vend screen. ConfigureVendView asks the orchestration callback whether the vend job
 * is finished, then either leaves the screen or suspends the idle timer. ShowAnimation parses a
 * VendViewType name, picks the matching title and message resources, and builds a fresh
 * VendViewModel for the vend user control. It records the previous model's ad impression first and
 * starts the new one after binding. GetAnimation returns the control's current VendType as a
 * string, the same form ShowAnimation accepts. LeaveVendView flushes pending callbacks and records
 * the ad impression of the view's model.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.ClassOfTrade;
using Brarito.Rental.Services.KioskClientService.Ads;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class VendViewController : BaseViewController
    {
        public static void ConfigureVendView()
        {
            if (OrchestrationService.InvokeIsVendJobCompletedCallback())
            {
                LogHelper.Instance.Log("Vend View not shown: Vend job already complete.");
                OrchestrationService.ViewGoBack("Vend screen: Vend job finished.");
            }
            else
            {
                // The idle timer is suspended only on the path where the vend screen stays up.
                OrchestrationService.SuspendIdleTimer();
            }
        }

        public static void LeaveVendView(IViewFrameInstance viewFrameInstance)
        {
            ServiceLocator.Instance.GetService<ICallbackService>()?.Flush();
            var model = GetViewModel<VendViewModel>(viewFrameInstance.Id);
            // A missing model or ad gives a null impression.
            RecordAdImpression(model?.AdImpression);
        }

        public static string GetAnimation()
        {
            // When the vend control cannot be found, NoAnimation is reported.
            var viewType = VendViewType.NoAnimation;
          
            VendViewUserControl vendViewUserControl = GetViewUserControl() as VendViewUserControl;
            if(vendViewUserControl != null)
            {
                viewType = vendViewUserControl.VendType;
            }            
            return viewType.ToString();
        }

        public static void ShowAnimation(string stringVendViewAnimationType)
        {
            VendViewType vendingType = VendViewType.NoAnimation;
            // Enum.TryParse is case-sensitive and also accepts numeric strings. A name it cannot
            // parse leads to the ArgumentException below.
            if (Enum.TryParse(stringVendViewAnimationType, out vendingType))
            {                
                VendViewUserControl vendViewUserControl = GetViewUserControl() as VendViewUserControl;
                VendViewModel previousModel = vendViewUserControl?.DataContext as VendViewModel;
                // The outgoing model's impression is recorded before the DataContext is replaced,
                // because replacing it drops that model.
                if(previousModel != null)
                {
                    BaseViewController.RecordAdImpression(previousModel?.AdImpression);
                }
                if (vendViewUserControl != null)
                {
                    var model = new UI.Models.VendViewModel();
                    OrchestrationService.SetCurrentUICulture();
                    // No ad is fetched in ADA-accessible mode, which leaves BannerImage and
                    // AdImpression null.
                    var ad = !BaseViewController.ApplicationState.IsADAAccessible ? GetAd(AdLocation.VendView) : null;

                    var titleText1 = string.Empty;
                    var messageText1 = string.Empty;
                    // NoAnimation and unlisted values leave the title and first message empty.
                    switch (vendingType)
                    {
                        case VendViewType.Disc:
                            titleText1 = Resources.vending_disc_please_wait_title;
                            messageText1 = Resources.vending_disc_please_wait_message;
                            break;
                        case VendViewType.DiscDivider:
                            titleText1 = Resources.vending_disc_rentals_on_their_way_title;
                            messageText1 = "";
                            break;
                        case VendViewType.DiscDividerSingleCharge:
                            titleText1 = Resources.vending_disc_rentals_on_their_way_charged_once_title;
                            messageText1 = Resources.vending_disc_rentals_on_their_way_charged_once_message;
                            break;
                        case VendViewType.NoAnimation:
                            break;
                        default:
                            break;
                    }

                    model.IsPickup = GetPickupStatus();
                    model.IsSignedIn = PersonalizationFunctions.IsSignedIn;
                    model.TitleText1 = titleText1;
                    model.MessageText1 = messageText1;
                    model.MessageText2 = Resources.vending_serving_discs;
                    model.MessageText3 = Resources.vending_signing_out;
                    model.VendType = vendingType;
                    model.BannerImage = ad?.Image;
                    model.AdImpression = ad != null ? new AdImpression {Ad = ad, AdLocation = AdLocation.VendView} : null;

                    vendViewUserControl.DataContext = model;

                    // The impression starts only once the model is bound to the control.
                    model.AdImpression?.Start();
                }
            }
            else
            {
                throw new ArgumentException("Invalid stringVendViewAnimationType parameter value: {0}", stringVendViewAnimationType);
            }
        }
    }
}
