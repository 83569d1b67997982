/*
 * Helpers for the disc return flow: a machine-full warning that ends the session, a barcode format
 * check, and the screen shown after a return. When the configured return-visit promo offer is on,
 * the kiosk client service checks the barcode for a promotion. Its callback runs on the main
 * form's thread and picks one of three outcomes: a promo offer view, a success popup that can lead
 * into browsing, or a plain success popup. In every outcome the caller's close action is passed on
 * so the screen shown can finish the return.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Configuration;
using Brarito.Rental.Model.Kiosk.Cart;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Extensions;
using Brarito.Rental.Services.Extensions.Analytics;
using Brarito.Rental.Services.Logging;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    public class VendResult
    {
        public string barcode { get; set; }
        public string status { get; set; }
    }

    public class ReturnFunctions
    {
        #region Public Static Functions

        public static void ShowMachineFullWarning()
        {
            // Both popup callbacks run this same action, which closes the open session with the
            // reason "machine full return" and starts a new rental session. Nothing happens if the
            // rental service is not registered.
            var cancelAction = new Action(() =>
            {
                ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("machine full return", true);
            });

            MessagePopupViewController.ShowMachineFullWarning(cancelAction, cancelAction);
        }

        /// <summary>
        /// Accepts only strings that int.Parse can read and that are exactly nine characters long.
        /// For example, "123456789" passes, "12345678" fails on length and "12345678A" fails
        /// parsing. A null barcode makes int.Parse throw, so the flag stays false and the length
        /// check is never reached.
        /// </summary>
        public static bool IsValidBarcode(string barcode)
        {
            bool isValidBarcode = false;

            try
            {
                int.Parse(barcode);
                isValidBarcode = true;
            }
            catch
            {
                isValidBarcode = false;
            }

            return isValidBarcode && barcode.Length == 9;
        }

        /// <summary>
        /// With the promo offer disabled, the success popup shows at once. Otherwise the choice of
        /// screen is left to PromoCheckCallback, which ReturnPromoCheck is given to call with the
        /// result.
        /// </summary>
        public static void ShowReturnCompleteViewWithPromoCheck(string barcode, Action closeAction)
        {
            if (Configuration.Configuration.Instance.KioskSession.MarketingReturn.ReturnVisitPromoOfferEnabled)
            {
                var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();
                kioskClientService.Transaction.ReturnPromoCheck(barcode, promo => PromoCheckCallback(promo, closeAction));
            }
            else
                MessagePopupViewController.ShowMessagePopupViewReturnSuccess(closeAction);
        }

        #endregion

        #region Private Static Functions

        /// <summary>
        /// Everything runs through the main form's Invoke, so the views are shown on the Windows
        /// Forms UI thread no matter which thread delivered the promo result.
        /// </summary>
        private static void PromoCheckCallback(ReturnVisitPromotionInfo promoInfo, Action closeAction)
        {
            (ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IEngineApplication>() as System.Windows.Forms.ApplicationContext).MainForm.Invoke(new Action(() =>
            {
                // The offer view requires all of the following: a successful check on the last
                // disc, a promo not yet past its expiration, a non-empty promo code, and either a
                // fixed amount above zero or an upgrade. For example, a fixed-amount promo of 0
                // fails this test and falls through to the browse popup below.
                if (promoInfo != null && promoInfo.Success && promoInfo.IsLastDisc && promoInfo.Promo != null && DateTime.Now <= promoInfo.Promo.ExpirationDate &&
                    !string.IsNullOrEmpty(promoInfo.Promo.PromoCode) &&
                    ((promoInfo.Promo.PromoType == ReturnPromoType.FIXED_AMOUNT && promoInfo.Promo.Amount > 0) ||
                    promoInfo.Promo.PromoType == ReturnPromoType.UPGRADE))
                {
                    OrchestrationService.ViewShow("return_visit_promo_offer_view", new ReturnVisitPromoOfferViewParameters()
                    {
                        PromoCode = promoInfo.Promo.PromoCode,
                        PromoType = promoInfo.Promo.PromoType,
                        Amount = promoInfo.Promo.Amount,
                        ExpirationDate = promoInfo.Promo.ExpirationDate,
                        CloseAction = closeAction,
                    });
                }
                else if (promoInfo != null && promoInfo.Success && promoInfo.IsLastDisc)
                {
                    // A successful last-disc return without a usable promo gets the popup that
                    // offers new movies. A failed check, a null result, or a return that is not
                    // the last disc gets the plain success popup.
                    MessagePopupViewController.ShowMessagePopupViewReturnSuccessWithBrowse(
                        new Action(() => { closeAction?.Invoke(); }),
                        new Action(() => // user pressed Close
                        {
                            ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("ReturnSuccessWithBrowseClose");
                            closeAction?.Invoke();
                        }),
                        new Action(() => // User pressed SEE NEW MOVIES
                        {
                            ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("ReturnSuccessWithBrowseSeeNewMovies");
                            // Close runs first, before the browse flow starts. The browse state is
                            // then reset to its default set before browse_view is shown.
                            closeAction?.Invoke();
                            OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView));
                            Session.Session.Instance?.BrowseState?.SetDefaultBrowseStateSet();
                            OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
                        })
                    );
                }
                else
                {
                    MessagePopupViewController.ShowMessagePopupViewReturnSuccess(closeAction);
                }
            }));
        }

        #endregion
    }
}
