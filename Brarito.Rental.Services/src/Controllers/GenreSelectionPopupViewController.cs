/*
 * Runs a popup where the customer picks a single genre for browsing and applies it to the
 * session's browse state. ConfigureGenreSelectionPopupView calls StopIdleTimer and starts its own
 * 20-second idle timer. It then builds one selectable button per listed genre and pre-selects the
 * one that matches the current browse genre. Clicks move the single selection tracked in a static
 * field. Apply writes that genre to the session and resets to page 1, while Cancel and the timeout
 * only go back. LeaveGenreSelectionPopupView removes the popup timer and calls
 * StartIdleTimer(false).
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class GenreSelectionPopupViewController : BaseViewController
    {
        #region Fields
        /// <summary>
        /// Holds the one selected button. It is set either while the buttons are built or by a
        /// click, and Apply reads it.
        /// </summary>
        private static GenreButtonModel _selectedGenreButtonModel;
        #endregion Fields

        #region Methods
        public static void ConfigureGenreSelectionPopupView()
        {
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                StopIdleTimer();
                CreateAndStartTimer();

                // The selection is cleared before the buttons are built, so nothing from an
                // earlier popup survives. If no genre matches the session, it stays null and Apply
                // leaves the browse state unchanged.
                _selectedGenreButtonModel = null;

                OrchestrationService.SetCurrentUICulture();

                GenreSelectionPopupViewModel genreSelectionPopupViewModel = new GenreSelectionPopupViewModel();

                genreSelectionPopupViewModel.HeaderText = Resources.genre_selection_popup_header;
                genreSelectionPopupViewModel.DescriptionText = Resources.genre_selection_popup_description;
                genreSelectionPopupViewModel.CancelButtonText = Resources.cancel_button.ToUpper();
                genreSelectionPopupViewModel.ApplyButtonText = Resources.apply_button.ToUpper();

                // Eleven genres, shown in this order. Each call also checks whether its genre is
                // the current one.
                List<GenreButtonModel> genreButtonModels = new List<GenreButtonModel>()
                {
                    CreateGenreButtonModel(Genres.Action),
                    CreateGenreButtonModel(Genres.Comedy),
                    CreateGenreButtonModel(Genres.Documentary),
                    CreateGenreButtonModel(Genres.Drama),
                    CreateGenreButtonModel(Genres.Horror),
                    CreateGenreButtonModel(Genres.Musical),
                    CreateGenreButtonModel(Genres.Sci_Fi_Fantasy),
                    CreateGenreButtonModel(Genres.Thriller),
                    CreateGenreButtonModel(Genres.Family),
                    CreateGenreButtonModel(Genres.Anime),
                    CreateGenreButtonModel(Genres.Kids)
                };

                genreSelectionPopupViewModel.GenreButtonModels = genreButtonModels;

                genreSelectionPopupViewModel.OnCancelButtonClicked += GenreSelectionPopupViewModel_OnCancelButtonClicked;
                genreSelectionPopupViewModel.OnApplyButtonClicked += GenreSelectionPopupViewModel_OnApplyButtonClicked;

                viewUserControl.DataContext = genreSelectionPopupViewModel;
            }
        }

        public static void LeaveGenreSelectionPopupView()
        {
            StopAndRemoveTimer();
            StartIdleTimer(false);
        }

        private static void CreateAndStartTimer()
        {
            // Milliseconds. The same value is reported to analytics when the timeout fires.
            int timeOut = 20000;

            IIdleTimer genreSelectionPopupViewTimer = ServiceLocator.Instance.GetService<IIdleTimerService>()?.CreateIdleTimer("GenreSelectionPopupViewTimer");
            genreSelectionPopupViewTimer?.Initialize(timeOut, () =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);

                // A timeout goes back without applying, just like Cancel.
                OrchestrationService.ViewGoBackSafe("GenreSelectionPopupViewController time out", false);
            });
            genreSelectionPopupViewTimer?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            IIdleTimerService idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
            // The name must match the one in CreateAndStartTimer for the timer to be found and
            // removed.
            IIdleTimer genreSelectionPopupViewTimer = idleTimerService?.GetIdleTimer("GenreSelectionPopupViewTimer");

            genreSelectionPopupViewTimer?.Stop();
            idleTimerService?.RemoveIdleTimer("GenreSelectionPopupViewTimer");
        }

        private static GenreButtonModel CreateGenreButtonModel(Genres genre)
        {
            bool isSelected = Session.Session.Instance.BrowseState.Genre == genre;
            GenreButtonModel genreButtonModel = new GenreButtonModel(WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_unselected_style"), WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_selected_style"))
            {
                Genre = genre,
                Visibility = Visibility.Visible,
                IsSelected = isSelected,
                Margin = new Thickness(8, 8, 8, 8),
                Text = Resources.ResourceManager.GetString(string.Format($"genre_{(long)genre}")),
            };
            genreButtonModel.OnClicked += GenreButtonModel_OnClicked;

            if (isSelected)
            {
                _selectedGenreButtonModel = genreButtonModel;
            }

            return genreButtonModel;
        }

        /// <summary>
        /// Works like a radio group: the previous button is cleared before the clicked one is
        /// marked. Clicking the button that is already selected just keeps it selected.
        /// </summary>
        private static void GenreButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();

            if (checkMarkButtonModel is GenreButtonModel genreButtonModel)
            {
                AnalyticsService?.AddButtonPressEvent("GenreSelectionPopupGenre", genreButtonModel.Genre.ToString());

                if (_selectedGenreButtonModel != null)
                {
                    _selectedGenreButtonModel.IsSelected = false;
                }

                genreButtonModel.IsSelected = true;
                _selectedGenreButtonModel = genreButtonModel;
            }
        }

        private static void GenreSelectionPopupViewModel_OnCancelButtonClicked()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("GenreSelectionPopupCancel");

            OrchestrationService.ViewGoBackSafe("GenreSelectionPopupViewController cancel", false);
        }

        private static void GenreSelectionPopupViewModel_OnApplyButtonClicked()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("GenreSelectionPopupApply");

            if (_selectedGenreButtonModel != null)
            {
                Session.Session.Instance.BrowseState.Genre = _selectedGenreButtonModel.Genre;
                // Browsing restarts at the first page, because a page number from the old genre
                // may not exist in the new one.
                Session.Session.Instance.BrowseState.PageNumber = 1;
            }

            OrchestrationService.ViewGoBackSafe("GenreSelectionPopupViewController apply", false);
        }
        #endregion Methods
    }
}
