/*
 * Runs the rating filter popup. While the popup is open, the shared idle timer is replaced by a
 * private named timer, and timing out navigates back. Five rating buttons are built, with the
 * session's current rating preselected. The static field _selectedRatingButtonModel tracks the one
 * selected button across the click handlers. Apply writes that rating into the session's browse
 * state and resets paging before going back, while cancel only goes back.
 * LeaveRatingSelectionPopupView undoes the timer swap by stopping and removing the private timer
 * and restarting the idle timer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Analytics;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers
{
  public class RatingSelectionPopupViewController : BaseViewController
  {
    #region Class Variables

    /// <summary>
    /// This field holds the button currently marked selected. It stays null when the session's
    /// rating matches none of the five buttons.
    /// </summary>
    private static RatingButtonModel _selectedRatingButtonModel;

    #endregion

    #region Public Methods

    public static void ConfigureRatingSelectionPopupView()
    {
      FrameworkElement view = GetViewUserControl();
      if (view is null)
      {
        return;
      }

      // The general idle timer is stopped so that only the popup's own timer can time out this
      // view.
      StopIdleTimer();

      CreateAndStartTimer();

      // The field is reset before the buttons are built, because CreateRatingButtonModel sets it
      // for the preselected button. Without the reset, a button from an earlier opening could
      // linger.
      _selectedRatingButtonModel = null;

      OrchestrationService.SetCurrentUICulture();

      RatingSelectionPopupViewModel viewModel = new RatingSelectionPopupViewModel
      {
        HeaderText = Rental.UI.Properties.Resources.rating_selection_popup_header,
        DescriptionText = Rental.UI.Properties.Resources.rating_selection_popup_description,
        CancelButtonText = Rental.UI.Properties.Resources.cancel_button.ToUpper(),
        ApplyButtonText = Rental.UI.Properties.Resources.apply_button.ToUpper(),
        RatingButtonModels = new List<RatingButtonModel>()
        {
          CreateRatingButtonModel(Ratings.G),
          CreateRatingButtonModel(Ratings.PG),
          CreateRatingButtonModel(Ratings.PG13),
          CreateRatingButtonModel(Ratings.R),
          CreateRatingButtonModel(Ratings.NR)
        }
      };
      // Both handlers are static, so they act on the shared field rather than on this particular
      // model.
      viewModel.OnCancelButtonClicked += RatingSelectionPopupViewModel_OnCancelButtonClicked;
      viewModel.OnApplyButtonClicked += RatingSelectionPopupViewModel_OnApplyButtonClicked;

      view.DataContext = viewModel;
    }

    public static void LeaveRatingSelectionPopupView()
    {
      StopAndRemoveTimer();
      StartIdleTimer(false);
    }

    #endregion

    #region Private Methods

    private static void CreateAndStartTimer()
    {
      IIdleTimerService idleTimerService = Core.ServiceLocator.Instance.GetService<IIdleTimerService>();
      // The same timeout value is passed both to the timer and to the timeout analytics event.
      int timeOut = 20000;
      // StopAndRemoveTimer finds this timer by the same name, so the two strings must stay
      // identical.
      IIdleTimer idleTimer = idleTimerService?.CreateIdleTimer("RatingSelectionPopupViewTimer");
      idleTimer?.Initialize(timeOut, () =>
        {
          AnalyticsService?.AddTimeoutEvent(timeOut);
          OrchestrationService.ViewGoBackSafe("RatingSelectionPopupViewController time out");
        });
      idleTimer?.Start();
    }

    private static void StopAndRemoveTimer()
    {
      IIdleTimerService idleTimerService = Core.ServiceLocator.Instance.GetService<IIdleTimerService>();
      idleTimerService?.GetIdleTimer("RatingSelectionPopupViewTimer")?.Stop();
      idleTimerService?.RemoveIdleTimer("RatingSelectionPopupViewTimer");
    }

    private static RatingButtonModel CreateRatingButtonModel(Ratings rating)
    {
      // Selection is decided by equality with the session's current browse rating.
      bool isSelected = Session.Session.Instance.BrowseState.Rating == rating;

      // The result of TryGetValue is ignored. A rating missing from the table leaves
      // ratingsProperty null, so the button text becomes "None".
      RatingsProperties.Properties.TryGetValue(rating, out RatingsProperty ratingsProperty);

      // The unselected and selected styles are both looked up from the current view control.
      RatingButtonModel ratingButtonModel = new RatingButtonModel(WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_unselected_style"), WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_selected_style"))
      {
        Rating = rating,
        Visibility = Visibility.Visible,
        IsSelected = isSelected,
        Margin = new Thickness(8, 8, 8, 8),
        Text = ratingsProperty?.Name ?? "None"
      };
      ratingButtonModel.OnClicked += RatingButtonModel_OnClicked;

      if (isSelected)
      {
        _selectedRatingButtonModel = ratingButtonModel;
      }

      return ratingButtonModel;
    }

    private static void RatingButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
    {
      ProcessWPFHit();
      if (checkMarkButtonModel is RatingButtonModel ratingButtonModel)
      {
        AnalyticsService?.AddButtonPressEvent("RatingSelectionPopupRating", ratingButtonModel.Rating.ToString());
        // The previous button is deselected first, so only one button stays selected. Clicking the
        // already-selected button deselects it and then selects it again.
        if (_selectedRatingButtonModel != null)
        {
          _selectedRatingButtonModel.IsSelected = false;
        }
        ratingButtonModel.IsSelected = true;
        _selectedRatingButtonModel = ratingButtonModel;
      }
    }

    #endregion

    #region Event Subscribers

    private static void RatingSelectionPopupViewModel_OnCancelButtonClicked()
    {
      ProcessWPFHit();
      AnalyticsService?.AddButtonPressEvent("RatingSelectionPopupCancel");
      OrchestrationService.ViewGoBackSafe("RatingSelectionPopupViewController cancel");
    }

    private static void RatingSelectionPopupViewModel_OnApplyButtonClicked()
    {
      ProcessWPFHit();
      AnalyticsService?.AddButtonPressEvent("RatingSelectionPopupApply");
      // Applying with nothing selected leaves the browse state unchanged but still navigates back.
      if (_selectedRatingButtonModel != null)
      {
        Session.Session.Instance.BrowseState.Rating = _selectedRatingButtonModel.Rating;
        // Paging restarts at 1 because the rating filter has changed.
        Session.Session.Instance.BrowseState.PageNumber = 1;
      }
      OrchestrationService.ViewGoBackSafe("RatingSelectionPopupViewController apply");
    }

    #endregion
  }
}
