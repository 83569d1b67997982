/*
 * Popup view models share one base that holds the header, description and button texts and passes
 * apply and cancel clicks on to event subscribers. Three subclasses add only the list of genre,
 * rating or sort buttons that the view shows.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A popup that lets the customer pick one of several buttons and apply or cancel the choice.
    /// </summary>
    public class SelectionPopupViewModel
    {
        public event Action OnApplyButtonClicked;
        public event Action OnCancelButtonClicked;

        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string ApplyButtonText { get; set; }
        public string CancelButtonText { get; set; }

        /// <summary>
        /// The view calls this, and the method only raises OnApplyButtonClicked. With no subscriber
        /// the click is dropped. The base holds no chosen value, so whatever was picked has to be
        /// read from the subclass's button list.
        /// </summary>
        public void ProcessOnApplyButtonClicked()
        {
            OnApplyButtonClicked?.Invoke();
        }

        public void ProcessOnCancelButtonClicked()
        {
            OnCancelButtonClicked?.Invoke();
        }
    }

    public class GenreSelectionPopupViewModel : SelectionPopupViewModel
    {
        public List<GenreButtonModel> GenreButtonModels { get; set; }
    }

    public class RatingSelectionPopupViewModel : SelectionPopupViewModel
    {
        public List<RatingButtonModel> RatingButtonModels { get; set; }
    }

    public class SortSelectionPopupViewModel : SelectionPopupViewModel
    {
        public List<SortButtonModel> SortButtonModels { get; set; }
    }
}
