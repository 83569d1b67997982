/*
 * Builds and refreshes a view that lists each title in the current rental shopping cart, with a
 * per-item button to apply or remove the multi-night terms of one selected customer offer.
 * ConfigureView keeps the offer and a new view model in static fields, then fills in the text, the
 * OK command, the item list and optional speech. It binds the model to the view and swaps the
 * general idle timer for one owned by this view, which LeaveView removes. The add and remove
 * commands change the cart through the shopping cart service and rebuild the list into the same
 * stored model, so ConfigureView must run before any of them fires. OK and the idle timeout both
 * navigate back.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
  public class NewCartConfirmADAActionUpdateViewController : BaseViewController
  {
    /// <summary>
    /// Shared by every static method here and overwritten on each ConfigureView call, so the add,
    /// remove and refresh paths always act on the most recently configured view.
    /// </summary>
    private static NewCartConfirmADAActionUpdateViewModel _viewModel;
    private static CustomerOffer _selectedOffer;

    public static void ConfigureView(CustomerOffer selectedOffer)
    {
      FrameworkElement viewUserControl = GetViewUserControl();
      // With no view control, nothing is configured and the general idle timer keeps running.
      if (viewUserControl == null)
        return;
      // The general timer is stopped here and replaced with this view's own named timer once the
      // model is bound.
      OrchestrationService.StopIdleTimer("idle_timer");
      _viewModel = new NewCartConfirmADAActionUpdateViewModel();
      _selectedOffer = selectedOffer;
      // Runs first because it sets the UI culture that every later Resources lookup, including the
      // per-item offer texts, depends on.
      NewCartConfirmADAActionUpdateViewController.ConfigureTextAndVisibility(_viewModel);
      NewCartConfirmADAActionUpdateViewController.ConfigureCommands(_viewModel);
      NewCartConfirmADAActionUpdateViewController.ConfigureShoppingCartDisplay(_viewModel);
      NewCartConfirmADAActionUpdateViewController.ConfigureTTS(_viewModel);
      // Assigned only after the model is fully populated, so the view binds to complete data.
      viewUserControl.DataContext = _viewModel;
      // Asks WPF to re-evaluate the CanExecute state of the newly bound commands.
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
      OrchestrationService.StartIdleTimer(OrchestrationService.GetIdleTimerTimeout(), new Action(NewCartConfirmADAActionUpdateViewController.IdleTimeOut), "shopping_cart_update_ada_idle_timer");
    }

    private static void ConfigureTTS(NewCartConfirmADAActionUpdateViewModel viewModel)
    {
      ITextToSpeechService service = Brarito.Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
      FrameworkElement viewUserControl = GetViewUserControl();
      if (service == null || !service.TTSEnabled || viewUserControl == null)
        return;
      // The speech control is built on demand and reads the model back from the view, not from the
      // static field.
      viewModel.ProcessGetSpeechControl = new Func<ISpeechControl>(() => NewCartConfirmADAActionUpdateViewTextToSpeech.GetSpeechControl(new Func<NewCartConfirmADAActionUpdateViewModel>(GetShoppingCartViewModelFromView)));
    }

    private static NewCartConfirmADAActionUpdateViewModel GetShoppingCartViewModelFromView()
    {
      FrameworkElement control = GetViewUserControl();
      // Dispatcher.Invoke reads DataContext on the control's UI thread, so this can be called from
      // another thread; a missing view yields null.
      return control == null ? (NewCartConfirmADAActionUpdateViewModel) null : control.Dispatcher.Invoke<NewCartConfirmADAActionUpdateViewModel>((Func<NewCartConfirmADAActionUpdateViewModel>) (() => control?.DataContext as NewCartConfirmADAActionUpdateViewModel));
    }

    /// <summary>
    /// Replaces the whole list; also called after each add or remove to redraw every item.
    /// </summary>
    private static void ConfigureShoppingCartDisplay(NewCartConfirmADAActionUpdateViewModel viewModel) => viewModel.DisplayProductModels = NewCartConfirmADAActionUpdateViewController.CreateDisplayProductModelsFromCartItems();

    /// <summary>
    /// Returns an empty list when there is no cart or no data service; cart items whose product
    /// lookup yields null are skipped, so the list can be shorter than the cart.
    /// </summary>
    private static List<DisplayCheckoutProductModel> CreateDisplayProductModelsFromCartItems()
    {
      List<DisplayCheckoutProductModel> fromCartItems = new List<DisplayCheckoutProductModel>();
      IRentalShoppingCart rentalShoppingCartShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
      IDataService service = Brarito.Core.ServiceLocator.Instance.GetService<IDataService>();
      if (rentalShoppingCartShoppingCart != null && service != null)
      {
        foreach (IRentalShoppingCartTitleItem eachRentalShoppingCartItem in rentalShoppingCartShoppingCart.TitleItems)
        {
          IKioskProduct ikioskProduct = (IKioskProduct) null;
          service.GetProduct(eachRentalShoppingCartItem.ProductId, true, out ikioskProduct);
          if (ikioskProduct != null)
          {
            DisplayCheckoutProductModel checkoutProductModel1 = new DisplayCheckoutProductModel();
            ((BrowseItemModel) checkoutProductModel1).Name = ikioskProduct.ProductName;
            ((BrowseItemModel) checkoutProductModel1).Data = (object) eachRentalShoppingCartItem;
            ((DisplayProductModel) checkoutProductModel1).Image = OrchestrationService.GetProductBitmapImage(ikioskProduct);
            DisplayCheckoutProductModel checkoutProductModel2 = checkoutProductModel1;
            ((DisplayProductModel) checkoutProductModel2).ConfigureForUpdateADACart();
            ITitleProduct titleProduct = ikioskProduct as ITitleProduct;
            // Matches the cart title to the offer by product id and uses the first match; no match
            // makes the item not applicable to this offer.
            OfferProduct offerProduct = _selectedOffer.OfferProducts.FirstOrDefault(o => o.ProductId == titleProduct.ProductId);
            bool isSelectedOfferProduct = offerProduct != null;
            // The offer counts as applied when the item's initial rental days equal the offer's
            // nights, for example NumberOfNights 3 with InitialDays 3 shows Remove, while
            // InitialDays 1 shows Add; a null InitialDays never matches.
            bool isAppliedToCart = offerProduct != null && eachRentalShoppingCartItem.PricingRecord.InitialDays == (int?) offerProduct.NumberOfNights;
            DisplayProductCheckoutSpecialOfferActionModel specialOfferActionModel = new DisplayProductCheckoutSpecialOfferActionModel();
            checkoutProductModel2.OfferActionVisibility = Visibility.Visible;
            if (isSelectedOfferProduct)
            {
              if (isAppliedToCart)
              {
                string currencyString = NumberExtensionMethods.ToCurrencyString(offerProduct.DiscountedPrice.Value, true);
                specialOfferActionModel.TextLine1 = string.Format(Resources.cart_offer_applied_text_line_1, offerProduct.NumberOfNights, currencyString);
                specialOfferActionModel.TextLine2 = string.Empty;
                specialOfferActionModel.ButtonText = Resources.cart_offer_remove_button_text;
                specialOfferActionModel.ButtonVisibility = Visibility.Visible;
                // The lambda captures this iteration's cart item, so each button acts on its own
                // item; the offer id is read from the static field when the button is pressed.
                specialOfferActionModel.ButtonCommand = DynamicRouting.RegisterRoutedCommand<DynamicRoutedCommand>(new DynamicRoutedCommand(), (Action) (() => NewCartConfirmADAActionUpdateViewController.RemoveMultiNightCommand_Execute(eachRentalShoppingCartItem, NewCartConfirmADAActionUpdateViewController._selectedOffer.OfferId)), (Func<bool>) null);
              }
              else
              {
                specialOfferActionModel.TextLine1 = string.Format(Resources.cart_offer_removed_text_line_1, NewCartConfirmADAActionUpdateViewController._selectedOffer.Amount);
                specialOfferActionModel.TextLine2 = string.Empty;
                specialOfferActionModel.ButtonText = Resources.cart_offer_add_button_text;
                specialOfferActionModel.ButtonVisibility = Visibility.Visible;
                // Passes the offer held in the static field at press time, so it applies the offer
                // from the latest ConfigureView.
                specialOfferActionModel.ButtonCommand = DynamicRouting.RegisterRoutedCommand<DynamicRoutedCommand>(new DynamicRoutedCommand(), (Action) (() => NewCartConfirmADAActionUpdateViewController.AddMultiNightCommand_Execute(eachRentalShoppingCartItem, NewCartConfirmADAActionUpdateViewController._selectedOffer)), (Func<bool>) null);
              }
            }
            else
            {
              ((DisplayProductModel) checkoutProductModel2).ImageOpacity = 0.4;
              // Titles outside the offer are dimmed, show a not-applicable line and get no button
              // or command.
              specialOfferActionModel.TextLine1 = Resources.cart_offer_not_applicable;
              specialOfferActionModel.TextLine2 = string.Empty;
              specialOfferActionModel.ButtonText = string.Empty;
              specialOfferActionModel.ButtonVisibility = Visibility.Collapsed;
              specialOfferActionModel.ButtonCommand = (DynamicRoutedCommand) null;
            }
            checkoutProductModel2.OfferActionModel = specialOfferActionModel;
            fromCartItems.Add(checkoutProductModel2);
          }
        }
      }
      return fromCartItems;
    }

    private static void ConfigureTextAndVisibility(NewCartConfirmADAActionUpdateViewModel viewModel)
    {
      // Must precede the Resources reads below so the strings come back in the current culture.
      OrchestrationService.SetCurrentUICulture();
      viewModel.Title = Resources.update_your_bag;
      viewModel.OkButtonText = Resources.okay;
    }

    /// <summary>
    /// Fired by the timer started in ConfigureView; it navigates back from this named view.
    /// </summary>
    private static void IdleTimeOut() => OrchestrationService.ViewGoBack("shopping_cart_update_ada_view", false);

    /// <summary>
    /// Removes the idle timer by the same name ConfigureView started it under; it should be called
    /// when the view is left.
    /// </summary>
    public static void LeaveView() => OrchestrationService.RemoveIdleTimer("shopping_cart_update_ada_idle_timer");

    private static void AddMultiNightCommand_Execute(
      IRentalShoppingCartTitleItem rentalShoppingCartItem,
      CustomerOffer selectedOffer)
    {
      BaseViewController.ProcessWPFHit();
      IAnalyticsService analyticsService = BaseViewController.AnalyticsService;
      if (analyticsService != null)
      {
        // A null cart item yields a null id, which string.Format writes as an empty value in the
        // event text.
        long? productId = rentalShoppingCartItem == null ? new long?() : new long?(rentalShoppingCartItem.ProductId);
        analyticsService.AddButtonPressEvent("NewCartConfirmADAAddProductOffer", string.Format("Add offer To {0}", productId));
      }
      // The cart is changed first, then the list is rebuilt so the item switches to its applied
      // state with a Remove button.
      Brarito.Core.ServiceLocator.Instance.GetService<IRentalShoppingCartService>().AddMultiNightOfferToItem(rentalShoppingCartItem, selectedOffer);
      NewCartConfirmADAActionUpdateViewController.UpdateCartDisplay();
    }

    private static void UpdateCartDisplay()
    {
      // Refreshes the title texts and rebuilds the item list on the model already bound to the
      // view; DataContext itself is not reassigned.
      NewCartConfirmADAActionUpdateViewController.ConfigureTextAndVisibility(NewCartConfirmADAActionUpdateViewController._viewModel);
      NewCartConfirmADAActionUpdateViewController.ConfigureShoppingCartDisplay(NewCartConfirmADAActionUpdateViewController._viewModel);
    }

    private static void RemoveMultiNightCommand_Execute(IRentalShoppingCartTitleItem rentalShoppingCartItem, long offerId)
    {
      BaseViewController.ProcessWPFHit();
      IAnalyticsService analyticsService = BaseViewController.AnalyticsService;
      if (analyticsService != null)
      {
        long? productId = rentalShoppingCartItem == null ? new long?() : new long?(rentalShoppingCartItem.ProductId);
        analyticsService.AddButtonPressEvent("NewCartConfirmADARemoveProductOffer", string.Format("delete {0}", productId));
      }
      // After removal, the item's initial days no longer match the offer, so the rebuild shows an
      // Add button again.
      Brarito.Core.ServiceLocator.Instance.GetService<IRentalShoppingCartService>().RemoveMultiNightOfferFromItem(rentalShoppingCartItem);
      NewCartConfirmADAActionUpdateViewController.UpdateCartDisplay();
    }

    private static void ConfigureCommands(NewCartConfirmADAActionUpdateViewModel viewModel) => viewModel.OkButtonCommand = DynamicRouting.RegisterRoutedCommand<DynamicRoutedCommand>(new DynamicRoutedCommand(), (Action) (() => NewCartConfirmADAActionUpdateViewController.OkCommand_Execute()), (Func<bool>) null);

    private static void OkCommand_Execute()
    {
      BaseViewController.AnalyticsService?.AddButtonPressEvent("NewCartConfirmADAOK");
      // Leaves the view; the idle timer is removed separately in LeaveView.
      OrchestrationService.ViewGoBackSafe("OK Pressed", false);
    }
  }
}
