/*
 * Sets up the accessible shopping cart update view. ConfigureView swaps the default idle timer for
 * a view-specific one, builds a fresh view model with text, commands, the cart's items and an
 * optional speech factory, and assigns it as the view's data context. LeaveView reverses the timer
 * swap. The buttons route to going back, jumping to browse, or removing a cart item, and each logs
 * an analytics button event. The speech factory reads the view model back from the view on its
 * dispatcher thread, so speech uses whatever data context the view holds when the factory is
 * invoked.
 */
using Brarito.Core;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Services.Extensions.Analytics;

namespace Brarito.Rental.Services.Controllers
{
    public class ShoppingCartUpdateADAViewController : BaseViewController
    {
        #region Controller Functions

        /// <summary>
        /// Does nothing when no view user control is found, so in that case the default idle timer
        /// is never stopped.
        /// </summary>
        public static void ConfigureView()
        {
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                OrchestrationService.StopIdleTimer("idle_timer");

                ShoppingCartUpdateADAViewModel shoppingCartUpdateADAViewModel = new ShoppingCartUpdateADAViewModel();

                ConfigureTextAndVisibility(shoppingCartUpdateADAViewModel);
                ConfigureCommands(shoppingCartUpdateADAViewModel);
                ConfigureShoppingCartDisplay(shoppingCartUpdateADAViewModel);
                ConfigureTTS(shoppingCartUpdateADAViewModel);
                viewUserControl.DataContext = shoppingCartUpdateADAViewModel;
                // Asks WPF to re-query CanExecute on commands, so buttons bound to the new view
                // model update their enabled state at once.
                CommandManager.InvalidateRequerySuggested();
                // LeaveView removes the timer by this same name, so the two strings must stay
                // matched.
                OrchestrationService.StartIdleTimer(OrchestrationService.GetIdleTimerTimeout(),
                    IdleTimeOut, "shopping_cart_update_ada_idle_timer");
            }
        }

        private static void ConfigureTTS(ShoppingCartUpdateADAViewModel shoppingCartUpdateADAViewModel)
        {
            ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            FrameworkElement frameworkElement = GetViewUserControl();
            // Without enabled text-to-speech or a view, ProcessGetSpeechControl is left unset.
            if (textToSpeechService != null && textToSpeechService.TTSEnabled && frameworkElement != null)
            {
                shoppingCartUpdateADAViewModel.ProcessGetSpeechControl = () => {
                    return ShoppingCartUpdateADAViewTextToSpeech.GetSpeechControl(
                        () => { return GetShoppingCartViewModelFromView(); });
                };
            }
        }

        private static ShoppingCartUpdateADAViewModel GetShoppingCartViewModelFromView()
        {
            FrameworkElement shoppingCartViewUserControl = BaseViewController.GetViewUserControl();
            if (shoppingCartViewUserControl != null)
            {
                // Dispatcher.Invoke reads DataContext synchronously on the control's own thread,
                // as WPF objects require. The result is null when the context is not a
                // ShoppingCartUpdateADAViewModel.
                return shoppingCartViewUserControl.Dispatcher.Invoke(new Func<ShoppingCartUpdateADAViewModel>(() =>
                {
                    return shoppingCartViewUserControl?.DataContext as ShoppingCartUpdateADAViewModel;
                }));
            }
            return null;
        }


        private static void ConfigureShoppingCartDisplay(ShoppingCartUpdateADAViewModel shoppingCartUpdateADAViewModel)
        {
            shoppingCartUpdateADAViewModel.DisplayProductModels = CreateDisplayProductModelsFromCartItems();
        }

        /// <summary>
        /// Cart items whose product lookup gives null are skipped. A missing cart or data service
        /// yields an empty list, so the view shows no items instead of failing.
        /// </summary>
        private static List<DisplayProductModel> CreateDisplayProductModelsFromCartItems()
        {
            List<DisplayProductModel> displayProductModels = new List<DisplayProductModel>();

            IRentalShoppingCart rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
            if (rentalShoppingCart != null && dataService != null)
            {
                foreach (IRentalShoppingCartTitleItem rentalShoppingCartTitleItem
                    in rentalShoppingCart.TitleItems)
                {
                    Model.KioskProduct.IKioskProduct product;
                    dataService.GetProduct(rentalShoppingCartTitleItem.ProductId, true, out product);
                    if (product != null)
                    {
                        DisplayProductModel displayProductModel = new DisplayProductModel()
                        {
                            Name = product.ProductName,
                            Data = rentalShoppingCartTitleItem,
                            Image = OrchestrationService.GetProductBitmapImage(product),
                        };
                        displayProductModel.ConfigureForUpdateADACart();
                        // The cast gives null for products that are not title products, and that
                        // null is passed on to the banner helpers as is.
                        Model.KioskProduct.ITitleProduct titleProduct = product as Model.KioskProduct.ITitleProduct;

                        Model.Browse.BannerType bannerType = BrowseFunctions.GetProductBannerType(titleProduct, false);
                        BrowseFunctions.ConfigureBanner(displayProductModel, titleProduct, false, bannerType, GetViewUserControl());

                        displayProductModels.Add(displayProductModel);
                    }
                }
            }
            return displayProductModels;
        }

        private static void ConfigureTextAndVisibility(ShoppingCartUpdateADAViewModel shoppingCartUpdateADAViewModel)
        {
            OrchestrationService.SetCurrentUICulture();
            shoppingCartUpdateADAViewModel.Title = Resources.update_your_bag;
            shoppingCartUpdateADAViewModel.Message = Resources.this_is_your_chance;
            shoppingCartUpdateADAViewModel.OkButtonText = Resources.okay;
            shoppingCartUpdateADAViewModel.AddMovieButtonText = Resources.add_movie_button_text;

            // ?? binds tighter than the conditional operator, so this reads as (IsFull ?? true) ?
            // Collapsed : Visible. A full cart or a missing cart service therefore hides the
            // add-movie button.
            shoppingCartUpdateADAViewModel.AddMovieButtonVisibility =
                RentalShoppingCartService?.CurrentRentalShoppingCart.IsFull ?? true ?
                    Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Makes the same ViewGoBack call as the OK button, but without the analytics event or
        /// ProcessWPFHit.
        /// </summary>
        private static void IdleTimeOut()
        {
            OrchestrationService.ViewGoBack("shopping_cart_update_ada_view", false);
        }

        /// <summary>
        /// Removes the timer by the name ConfigureView gave it and restarts the default idle_timer
        /// that ConfigureView stopped.
        /// </summary>
        public static void LeaveView()
        {
            OrchestrationService.RemoveIdleTimer("shopping_cart_update_ada_idle_timer");
            OrchestrationService.StartIdleTimer("idle_timer", false); // Start default idle timer
        }

        #endregion

        #region Private Functions

        private static void ConfigureCommands(ShoppingCartUpdateADAViewModel shoppingCartUpdateADAViewModel)
        {
            if (shoppingCartUpdateADAViewModel != null)
            {
                shoppingCartUpdateADAViewModel.OnOkButtonPress = ProcessGoBackCommand;
                shoppingCartUpdateADAViewModel.OnAddMovieButtonPress = ShowBrowseViewMovies;
                shoppingCartUpdateADAViewModel.OnCancelBrowseItemModel = RemoveItemFromShoppingCart;
            }
        }

        private static void RemoveItemFromShoppingCart(DisplayProductModel displayProductModel, object parameter)
        {
            ProcessWPFHit();

            // Only items whose Data holds a cart title item are logged and removed; any other item
            // is ignored.
            IRentalShoppingCartTitleItem rentalShoppingCartTileItem = (displayProductModel as BrowseItemModel)?.Data as IRentalShoppingCartTitleItem;
            if (rentalShoppingCartTileItem != null)
            {
                // track in analytics
                AnalyticsService?.AddButtonPressEvent("ShoppingCartUpdateADADelete")
                    .AddData(ProductData.ToProductData(rentalShoppingCartTileItem));
                // remove the item from the shopping cart
                ShoppingCartViewFunctions.RemoveItemFromShoppingCart(displayProductModel, parameter);
            }
        }

        private static void ShowBrowseViewMovies()
        {
            ProcessWPFHit();

            AnalyticsService?.AddButtonPressEvent("ShoppingCartUpdateADAAddMovie");

            // Set Browse State Set
            Session.Session.Instance.BrowseState.SetDefaultBrowseStateSet();

            // The browse state was reset just before, so the unwind lands on browse_view with the
            // default set.
            GetViewService()?.UnwindToSafe("browse_view", true);
        }

        private static void ProcessGoBackCommand()
        {
            AnalyticsService?.AddButtonPressEvent("ShoppingCartUpdateADAOkay");

            ProcessWPFHit();

            OrchestrationService.ViewGoBack("shopping_cart_update_ada_view", false);
        }

        #endregion
    }
}
