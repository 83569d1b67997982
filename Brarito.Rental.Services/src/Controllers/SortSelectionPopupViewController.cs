/*
 * Runs the sort selection popup. It fills a view model with four sort buttons (Trending,
 * NewArrivals, Alphabetical, Price), marks the one matching the browse view's current sort, and
 * keeps the chosen button in a static field that button clicks update. Apply writes that choice
 * into the session's browse state and navigates back, while Cancel and a 20-second timeout
 * navigate back without changing it. While the popup is open, the general idle timer is stopped in
 * favour of a named popup timer; LeaveSortSelectionPopupView removes that timer and restarts the
 * idle timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    public class SortSelectionPopupViewController : BaseViewController
    {
        /// <summary>
        /// Shared across all handlers; holds the one button currently selected, or null when none
        /// is.
        /// </summary>
        private static SortButtonModel _selectedSortButtonModel;

        public static void ConfigureSortSelectionPopupView()
        {
            var view = GetViewUserControl();
            if (view != null)
            {
                StopIdleTimer();
                CreateAndStartTimer();
                // Cleared before the buttons are built so a model from an earlier opening is not
                // kept, and CreateSortButtonModel sets it again if a button matches. If the
                // current sort is none of the four, for example OldArrivals, it stays null and
                // Apply leaves the session untouched.
                _selectedSortButtonModel = null;
                OrchestrationService.SetCurrentUICulture();
                var sortSelectionPopupViewModel = new SortSelectionPopupViewModel();
                sortSelectionPopupViewModel.HeaderText = Resources.sort_selection_popup_header;
                sortSelectionPopupViewModel.DescriptionText = Resources.sort_selection_popup_description;
                sortSelectionPopupViewModel.CancelButtonText = Resources.cancel_button.ToUpper();
                sortSelectionPopupViewModel.ApplyButtonText = Resources.apply_button.ToUpper();

                var sortButtonModels = new List<SortButtonModel>
                {
                    CreateSortButtonModel(BrowseSort.Trending),
                    CreateSortButtonModel(BrowseSort.NewArrivals),
                    CreateSortButtonModel(BrowseSort.Alphabetical),
                    CreateSortButtonModel(BrowseSort.Price)
                };
                sortSelectionPopupViewModel.SortButtonModels = sortButtonModels;
                sortSelectionPopupViewModel.OnCancelButtonClicked += SortSelectionPopupViewModel_OnCancelButtonClicked;
                sortSelectionPopupViewModel.OnApplyButtonClicked += SortSelectionPopupViewModel_OnApplyButtonClicked;
                view.DataContext = sortSelectionPopupViewModel;
            }
        }

        public static void LeaveSortSelectionPopupView()
        {
            StopAndRemoveTimer();
            StartIdleTimer(false);
        }

        private static void CreateAndStartTimer()
        {
            const int timeOut = 20000;
            // The timer name must match the one StopAndRemoveTimer looks up and removes. When
            // 20000 ms pass, it logs the timeout and goes back as a cancel would.
            IIdleTimer idleTimer = ServiceLocator.Instance.GetService<IIdleTimerService>()?.CreateIdleTimer("SortSelectionPopupViewTimer");
            idleTimer?.Initialize(timeOut, delegate
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);
                OrchestrationService.ViewGoBackSafe($"{nameof(SortSelectionPopupViewController)} time out", false);
            });
            idleTimer?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            var timer = timerService?.GetIdleTimer("SortSelectionPopupViewTimer");

            timer?.Stop();
            timerService?.RemoveIdleTimer("SortSelectionPopupViewTimer");
        }

        private static SortButtonModel CreateSortButtonModel(BrowseSort sort)
        {
            bool isSelected = BrowseViewController.GetBrowseSort() == sort;
            // Each button gets both the unselected and the selected style, looked up from the
            // view.
            SortButtonModel sortButtonModel = new SortButtonModel(WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_unselected_style"), WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_selected_style"))
            {
                Sort = sort,
                Visibility = Visibility.Visible,
                IsSelected = isSelected,
                Margin = new Thickness(8, 8, 8, 8),
                Text = GetSortSelectionPopupButtonText(sort),
            };
            sortButtonModel.OnClicked += SortButtonModel_OnClicked;
            if (isSelected)
            {
                _selectedSortButtonModel = sortButtonModel;
            }
            return sortButtonModel;
        }

        /// <summary>
        /// Has text for OldArrivals even though no button is created for it. Only Trending is
        /// upper-cased, and unknown values fall back to the generic button text.
        /// </summary>
        private static string GetSortSelectionPopupButtonText(BrowseSort sort)
        {
            switch (sort)
            {
                case BrowseSort.Alphabetical: return Resources.sort_alphabetical;
                case BrowseSort.OldArrivals: return Resources.sort_old_arrivals;
                case BrowseSort.Trending: return Resources.sort_trending.ToUpper();
                case BrowseSort.Price: return Resources.sort_price_low_high;
                case BrowseSort.NewArrivals: return Resources.sort_new_arrivals;
                default: return Resources.sort_selection_popup_button_text;
            }
        }

        private static void SortButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();
            if (checkMarkButtonModel is SortButtonModel sortButtonModel)
            {
                AnalyticsService?.AddButtonPressEvent("SortSelectionPopupSort", sortButtonModel.Sort.ToString());
                // Deselects the previous button before selecting the new one, so at most one
                // button shows as selected; models that are not sort buttons are ignored.
                if (_selectedSortButtonModel != null)
                {
                    _selectedSortButtonModel.IsSelected = false;
                }
                sortButtonModel.IsSelected = true;
                _selectedSortButtonModel = sortButtonModel;
            }
        }

        private static void SortSelectionPopupViewModel_OnCancelButtonClicked()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("SortSelectionPopupCancel", null);
            OrchestrationService.ViewGoBackSafe($"{nameof(SortSelectionPopupViewController)} cancel", false);
        }

        private static void SortSelectionPopupViewModel_OnApplyButtonClicked()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("SortSelectionPopupApply", null);
            if (_selectedSortButtonModel != null)
            {
                Session.Session.Instance.BrowseState.Sort = _selectedSortButtonModel.Sort;
                // Reset to page 1 so browsing restarts from the first page under the new order.
                Session.Session.Instance.BrowseState.PageNumber = 1;
            }

            OrchestrationService.ViewGoBackSafe($"{nameof(SortSelectionPopupViewController)} apply", false);
        }
    }
}
