/*
 * Drives the member points screen. When a loyalty session is signed in, ConfigureView reuses or
 * creates the model and logic pair stored on PointsMemberInfo and builds tiles from the rental
 * cart. It then applies any pending redemption estimate to the cart items, sets up speech and
 * restarts the idle timer. Each cart item's LoyaltyPointsRecord.ToBeRedeemed flag is the shared
 * state. On entry, marked items go into EntryShoppingProductIds; Cancel restores the marks from
 * that set, while Continue writes them from SelectedProductIds and then revalidates the promo code
 * and service fee before calling the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Loyalty;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    public class MemberPointsViewController : BaseLoyaltyController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "member_points_view";

        /// <summary>
        /// Returns null when no MemberPointsModel view model is present.
        /// </summary>
        private static MemberPointsLogic GetPointsLogic() => GetViewModel<MemberPointsModel>()?.Logic;

        public static void ConfigureView(PointsMemberInfo pointsInfo)
        {
            var fe = GetViewUserControl();
            // With no user control or no signed-in loyalty session, the whole body is skipped.
            if (fe != null && PersonalizationFunctions.IsLoyaltySignedIn)
            {
                StopIdleTimer();
                SetCurrentUICulture();

                MemberPointsModel PointsModel;
                MemberPointsLogic PointsLogic;
                // Reuse path: both objects are stored from an earlier visit. The entry set is
                // rebuilt from the cart's current marks so Cancel can restore them, and the marks
                // themselves are left set here.
                if (pointsInfo.PointsModel != null && pointsInfo.PointsLogic != null)
                {
                    PointsModel = pointsInfo.PointsModel;
                    PointsLogic = pointsInfo.PointsLogic;
                    PointsModel.EntryShoppingProductIds.Clear();
                    var entryItems = RentalShoppingCartService?.CurrentRentalShoppingCart?.TitleItems;
                    if (entryItems != null)
                    {
                        foreach (var entryItem in entryItems)
                        {
                            if (entryItem.LoyaltyPointsRecord != null && entryItem.LoyaltyPointsRecord.ToBeRedeemed)
                                PointsModel.EntryShoppingProductIds.Add(entryItem.ProductId);
                        }
                    }
                }
                else
                {
                    // First visit: both objects are created and stored on pointsInfo so a later
                    // ConfigureView takes the reuse path. Model.Logic is set so GetPointsLogic can
                    // reach the logic.
                    PointsModel = CreateMemberPointModel(pointsInfo);
                    PointsLogic = CreateMemberPointLogic(pointsInfo, PointsModel);
                    PointsModel.Logic = PointsLogic;
                    pointsInfo.PointsModel = PointsModel;
                    pointsInfo.PointsLogic = PointsLogic;
                }
                // RemainingPoints is reset to the full balance on every configure.
                InitDisplayPoints(PointsModel, pointsInfo);
                // The cart and points callbacks are reattached each time, on both paths.
                PointsLogic.CartAction = ProcessCartAction;
                PointsLogic.PointsAction = ProcessPointsAction;
                // On the reuse path this does nothing, because the tile list already exists.
                InitDisplayProductModels(PointsModel);
                fe.DataContext = PointsModel;

                // Runs after the tiles exist, since it looks up each estimated item's tile to
                // update its flag.
                ProcessRedemptionPoints(pointsInfo);

                ConfigureTTS(PointsModel);

                StartIdleTimer(true);
            }
        }

        /// <summary>
        /// Resets the remaining balance and formats the points message from the points_message
        /// resource.
        /// </summary>
        private static void InitDisplayPoints(MemberPointsModel model, PointsMemberInfo info)
        {
            info.RemainingPoints = (int)info.Points;
            model.PointsMessage = string.Format(Resources.points_message, info.Points);
        }
        /// <summary>
        /// All the screen's text comes from resources; no product data is set here.
        /// </summary>
        private static MemberPointsModel CreateMemberPointModel(PointsMemberInfo pointsInfo)
        {
            return new MemberPointsModel
                   {
                       PointsTitle = Resources.points_title,
                       PointsMarketing = Resources.points_marketing,
                       CancelButtonText = Resources.points_cancel_btn,
                       ContinueButtonText = Resources.okay
                   };
        }
        /// <summary>
        /// Cancel and Continue are routed to this controller's handlers, which update the cart
        /// marks before calling pointsInfo's callbacks.
        /// </summary>
        private static MemberPointsLogic CreateMemberPointLogic(PointsMemberInfo pointsInfo, MemberPointsModel Model)
        {
            return new MemberPointsLogic(Model, pointsInfo)
                   {
                       CancelAction = ProcessCancelAction,
                       ContinueAction = ProcessContinueAction
                   };
        }
        /// <summary>
        /// Builds the tiles only while the list is null, so each model gets them once. A title
        /// whose product lookup fails gets no tile, but its redemption mark is still moved below.
        /// </summary>
        private static void InitDisplayProductModels(MemberPointsModel model)
        {
            if (model.DisplayProductModels == null)
            {
                model.DisplayProductModels = new List<DisplayProductModel>();
                // With no cart or DataService, the list stays empty but non-null, so later calls
                // do not retry.
                var shoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
                if (shoppingCart != null && DataService != null)
                {
                    foreach (var item in shoppingCart.TitleItems)
                    {
                        IKioskProduct kioskProduct = null;
                        DataService.GetProduct(item.ProductId, true, out kioskProduct);
                        if (kioskProduct != null)
                        {
                            DisplayProductModel productModel = new DisplayProductModel
                                                               {
                                                                   Name = kioskProduct.ProductName,
                                                                   Data = item,
                                                                   Image = OrchestrationService.GetProductBitmapImage(kioskProduct)
                                                               };
                            productModel.ConfigureForUpdateADACart();
                            var titleProduct = kioskProduct as ITitleProduct;
                            var bannerType = BrowseFunctions.GetProductBannerType(titleProduct, false);
                            BrowseFunctions.ConfigureBanner(productModel, titleProduct, false, bannerType, GetViewUserControl());
                            // Hides the cancel button and applies the Points flag with no record,
                            // so the corner stays hidden until ProcessRedemptionPoints supplies
                            // one.
                            productModel.CancelButtonVisibility = Visibility.Collapsed;
                            ConfigureProductFlag(productModel, ProductFlags.Points);
                            model.DisplayProductModels.Add(productModel);
                        }

                        // A marked item goes into both sets and its mark is cleared. If the user
                        // then cancels, ProcessCancelAction sets it true again because it is in
                        // the entry set.
                        if (item.LoyaltyPointsRecord != null && item.LoyaltyPointsRecord.ToBeRedeemed)
                        {
                            model.SelectedProductIds.Add(item.ProductId);
                            model.EntryShoppingProductIds.Add(item.ProductId);
                            item.LoyaltyPointsRecord.ToBeRedeemed = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the estimate once and then clears it, so a later ConfigureView does not apply it
        /// again.
        /// </summary>
        private static void ProcessRedemptionPoints(PointsMemberInfo pointsInfo)
        {
            if ((pointsInfo.EstimateRedemptionPoints != null))
            {
                var estimateRedemptionPoints = pointsInfo.EstimateRedemptionPoints;
                if (estimateRedemptionPoints != null && estimateRedemptionPoints.Success)
                {
                    var cartItems = RentalShoppingCartService?.CurrentRentalShoppingCart.TitleItems;
                    foreach (var productEstimatedRedemptionPoints in estimateRedemptionPoints.ProductEstimatedRedemptionPointsList)
                    {
                        // Estimates for products that are not in the cart are ignored.
                        var rentalShoppingCartItem = cartItems.FirstOrDefault(x => x.ProductId == productEstimatedRedemptionPoints.ProductId);
                        if (rentalShoppingCartItem != null)
                        {
                            // A new record is filled from the estimate through Clone. An existing
                            // record only gets PointsToRedeem updated, so its ToBeRedeemed mark is
                            // kept.
                            if (rentalShoppingCartItem.LoyaltyPointsRecord == null)
                            {
                                rentalShoppingCartItem.LoyaltyPointsRecord = new LoyaltyPointsRecord(rentalShoppingCartItem);
                                rentalShoppingCartItem.LoyaltyPointsRecord.Clone(productEstimatedRedemptionPoints.LoyaltyPointsRecord);
                            }
                            else
                            {
                                rentalShoppingCartItem.LoyaltyPointsRecord.PointsToRedeem = productEstimatedRedemptionPoints.LoyaltyPointsRecord.PointsToRedeem;
                            }
                            // The tile is matched by reference to the cart item in its Data; a
                            // missing tile gives null, which ConfigureProductFlag ignores.
                            var displayProductModel = GetViewModel<MemberPointsModel>()?.DisplayProductModels.FirstOrDefault(x => x.Data == rentalShoppingCartItem);
                            ConfigureProductFlag(displayProductModel, ProductFlags.Points, rentalShoppingCartItem.LoyaltyPointsRecord);
                        }
                    }
                }
                else
                {
                    // A failed estimate logs out the loyalty session and removes every loyalty
                    // record from the cart.
                    Session.Session.Instance?.PersonalizationSession?.LogOutLoyaltySession();
                    RentalShoppingCartService?.CurrentRentalShoppingCart.ClearAllLoyaltyPointsRecords();
                }
                pointsInfo.EstimateRedemptionPoints = null;
            }
        }
        /// <summary>
        /// Does nothing for a null model or null Data. A record that cannot redeem switches the
        /// flag to PointsCannotRedeem. The flag is visible only when it is found in
        /// ProductFlagCollection and is not None.
        /// </summary>
        public static void ConfigureProductFlag(DisplayProductModel displayProductModel, ProductFlags productFlags, ILoyaltyPointsRecord pointsRecord = null)
        {
            if ((displayProductModel != null) && (displayProductModel.Data != null))
            {
                if ((pointsRecord != null) && (pointsRecord.CanRedeem == false))
                {
                    productFlags = ProductFlags.PointsCannotRedeem;
                }
                
                var productFlag = ProductFlagCollection.Instance.FirstOrDefault(x => x.Flag == productFlags);
                displayProductModel.FlagVisibility = BoolToVisibility((productFlag != null) && (productFlag.Flag != ProductFlags.None));
                displayProductModel.FlagStyle = WPFFunctions.GetStyle(GetViewUserControl(), productFlag?.FlagStyleName);

                // The margin is set only when the flag is shown.
                if (displayProductModel.FlagVisibility == Visibility.Visible)
                    displayProductModel.FlagMargin = new Thickness(0, 31, 0, 0);

                var imageOpacity = 1.0;
                // With a record, the corner is shown. A redeemable record shows its points in the
                // flag_points text together with the include button. A record that cannot redeem
                // shows the cannot-redeem text, hides the button and dims the image to 0.7.
                if (pointsRecord != null)
                {
                    displayProductModel.CornerContainerVisibility = BoolToVisibility(true);
                    var valueToRedeem = pointsRecord.CanRedeem;
                    if (valueToRedeem)
                        displayProductModel.FlagText = string.Format(Resources.flag_points, pointsRecord.PointsToRedeem);
                    else
                    {
                        displayProductModel.FlagText = Resources.points_cannot_redeem;
                        imageOpacity = 0.7;
                    }
                    displayProductModel.CornerIncludeButtonVisibility = BoolToVisibility(valueToRedeem);
                }
                else
                {
                    // Without a record, the flag text is cleared, the corner is hidden and opacity
                    // stays at 1.0.
                    displayProductModel.FlagText = string.Empty;
                    displayProductModel.CornerContainerVisibility = BoolToVisibility(false);
                }
                displayProductModel.ImageOpacity = imageOpacity;
            }
        }

        /// <summary>
        /// Forwards the callback to the base class's estimate request.
        /// </summary>
        public static void GetRedemptionPoints(Action<IEstimateRedemptionPointsResult> processEstimateRedemptionPoints)
        {
            GetEstimateRedemptionPoints(processEstimateRedemptionPoints);
        }
        private static void ProcessCancelAction()
        {
            // Discards the screen's choices: each cart item with a record is marked exactly when
            // its product was in the entry set.
            StopIdleTimer();
            var pointsModel = GetViewModel<MemberPointsModel>();
            var productIds = pointsModel?.EntryShoppingProductIds;
            var cartItems = RentalShoppingCartService?.CurrentRentalShoppingCart.TitleItems;
            if ((cartItems != null) && (pointsModel != null))
            {
                foreach (var item in cartItems)
                {
                    if (item.LoyaltyPointsRecord != null)
                    {
                        if (productIds.Contains(item.ProductId))
                        {
                            item.LoyaltyPointsRecord.ToBeRedeemed = true;
                        }
                        else
                        {
                            item.LoyaltyPointsRecord.ToBeRedeemed = false;
                        }
                    }
                }
            }

            if ((MemberPointsLogic.Info != null) && (MemberPointsLogic.Info.CancelAction != null))
            {
                MemberPointsLogic.Info.CancelAction();
            }
            else
            {
                // With no cancel callback, the view goes back and passes this message along.
                OrchestrationService.ViewGoBackSafe("Problem: MemberPointsLogic.Info.CancelAction was not set for: Member Points", true);
            }
        }
        /// <summary>
        /// Selected items are marked; every other item with a record is unmarked.
        /// </summary>
        private static void ProcessContinueAction()
        {
            StopIdleTimer();
            var pointsModel = GetViewModel<MemberPointsModel>();
            var cartItems = RentalShoppingCartService?.CurrentRentalShoppingCart.TitleItems;
            if ((cartItems != null) && (pointsModel != null))
            {
                foreach (var rentalShoppingCartItem in cartItems)
                {
                    if (rentalShoppingCartItem.LoyaltyPointsRecord != null)
                        rentalShoppingCartItem.LoyaltyPointsRecord.ToBeRedeemed = pointsModel.SelectedProductIds.Contains(rentalShoppingCartItem.ProductId);
                }
            }

            // Runs after the marks are written, so the promo check and fee update see the final
            // redemption choices.
            RentalShoppingCartService?.CurrentRentalShoppingCart.ValidateAndUpdatePromoCode();
            RentalShoppingCartService?.CurrentRentalShoppingCart?.UpdateServiceFee();

            if ((MemberPointsLogic.Info != null) && (MemberPointsLogic.Info.ContinueAction != null))
            {
                MemberPointsLogic.Info.ContinueAction();
            }
            else
            {
                // With no continue callback, the view goes back the same way Cancel does.
                OrchestrationService.ViewGoBackSafe("Problem: MemberPointsLogic.Info.ContinueAction was not set for: Member Points", true);
            }
        }
        private static void ProcessCartAction(CartRoutedEventArgs RoutedEventArgs)
        {
            // The routed cart event is dropped when there is no user control.
            var fe = GetViewUserControl();
            if (fe != null)
            {
                fe.RaiseEvent(RoutedEventArgs);
            }
        }
        private static void ProcessPointsAction()
        {
            PersonalizationFunctions.ShowMyPointsError();
        }
        public static void ClosingView(PointsMemberInfo pointsInfo)
        {
        }
        private static void ConfigureTTS(MemberPointsModel PointsModel)
        {
            // Speech is wired only when the service exists, TTS is enabled and a user control is
            // present.
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            var fe = GetViewUserControl();
            if (textToSpeechService != null && textToSpeechService.TTSEnabled && fe != null)
            {
                // Stores a factory rather than a speech control, and it passes GetPointsLogic so
                // the logic is looked up only when speech is requested.
                PointsModel.ProcessGetSpeechControl = () => MemberPointsTTSController.GetSpeechControl(GetPointsLogic);
            }
        }
    }
}
