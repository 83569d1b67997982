/*
 * Shows the cart confirmation for a multi-night offer and handles its two buttons. ConfigureView
 * stops the general idle timer and stores the parameters in a static field. It then builds the
 * view model from the current cart's titles and starts a timer of its own. Submit reads the stored
 * offer, attaches it to the cart titles the offer covers and goes back. Cancel, and the timer
 * running out, only go back. LeaveView removes the timer.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
  /// <summary>
  /// Controller of the cart confirmation with a chosen multi-night offer: the cart's titles, submit
  /// (the offer goes onto each cart title it covers) and cancel (the cart stays as it is).
  /// </summary>
  public class NewCartConfirmViewController : BaseViewController
  {
    /// <summary>
    /// This name is separate from the general "idle_timer" that ConfigureView stops, so LeaveView
    /// can remove only this view's timer.
    /// </summary>
    private const string IdleTimerName = "new_cart_confirm_idle_timer";
    /// <summary>
    /// The field is static and keeps the parameters of the most recent ConfigureView call, so
    /// Submit always applies the offer from that call.
    /// </summary>
    private static NewCartConfirmviewParameters _parameters;

    public static void ConfigureView(NewCartConfirmviewParameters parameters)
    {
      FrameworkElement viewUserControl = GetViewUserControl();
      // When there is no view control, the method returns before anything else happens: the
      // general timer keeps running and the stored parameters stay as they were.
      if (viewUserControl == null)
        return;
      OrchestrationService.StopIdleTimer("idle_timer");
      OrchestrationService.SetCurrentUICulture();
      _parameters = parameters;
      var viewModel = new NewCartConfirmViewModel
      {
        DisplayProductModels = CreateDisplayProductModelsFromCartItems(),
        ServiceFeeTextVisibility = Visibility.Collapsed,
        SubmitButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), SubmitCommand_Execute),
        CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), CancelCommand_Execute)
      };
      ITextToSpeechService service = Brarito.Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
      if (service != null && service.TTSEnabled)
        viewModel.ProcessGetSpeechControl = () => NewCartConfirmViewTextToSpeech.GetSpeechControl(() => viewModel, parameters);
      viewUserControl.DataContext = viewModel;
      // This makes WPF check CanExecute again for the commands that were just registered.
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
      // When the timer runs out it calls CancelCommand_Execute, so an idle timeout records the
      // "NewCartConfirmCancel" button press and goes back, just as a tap on Cancel does.
      OrchestrationService.StartIdleTimer(OrchestrationService.GetIdleTimerTimeout(), CancelCommand_Execute, IdleTimerName);
    }

    public static void LeaveView() => OrchestrationService.RemoveIdleTimer(IdleTimerName);

    private static List<DisplayCheckoutProductModel> CreateDisplayProductModelsFromCartItems()
    {
      var models = new List<DisplayCheckoutProductModel>();
      IDataService dataService = Brarito.Core.ServiceLocator.Instance.GetService<IDataService>();
      // When there is no cart service or no current cart, the loop runs over an empty list and the
      // view shows no products.
      foreach (IRentalShoppingCartTitleItem item in RentalShoppingCartService?.CurrentRentalShoppingCart?.TitleItems ?? new List<IRentalShoppingCartTitleItem>())
      {
        IKioskProduct kioskProduct = null;
        dataService?.GetProduct(item.ProductId, true, out kioskProduct);
        // A title whose product is not found is skipped, so the view can list fewer titles than
        // the cart holds.
        if (kioskProduct == null)
          continue;
        var model = new DisplayCheckoutProductModel();
        model.Name = kioskProduct.ProductName;
        model.Data = item;
        model.Image = OrchestrationService.GetProductBitmapImage(kioskProduct);
        models.Add(model);
      }
      return models;
    }

    private static void SubmitCommand_Execute()
    {
      ProcessWPFHit();
      AnalyticsService?.AddButtonPressEvent("NewCartConfirmSubmit");
      var offer = _parameters?.SelectedOffer;
      var cart = RentalShoppingCartService?.CurrentRentalShoppingCart;
      if (offer?.OfferProducts != null && cart != null)
      {
        // ToList takes the matching titles before the loop changes any of them. For example, with
        // cart titles 10, 20 and 30 and offer products 20 and 30, titles 20 and 30 receive the
        // offer and title 10 is left as it is.
        foreach (var item in cart.TitleItems.Where(i => offer.OfferProducts.Any(o => o.ProductId == i.ProductId)).ToList())
          RentalShoppingCartService.AddMultiNightOfferToItem(item, offer);
      }
      // The view goes back even when there is no offer or no cart, in which case the cart is
      // unchanged.
      OrchestrationService.ViewGoBackSafe("NewCartConfirm Submit");
    }

    private static void CancelCommand_Execute()
    {
      AnalyticsService?.AddButtonPressEvent("NewCartConfirmCancel");
      OrchestrationService.ViewGoBackSafe("NewCartConfirm Cancel");
    }
  }
}
