/*
 * Models a selectable button whose style is chosen between two styles fixed at construction. Three
 * subclasses each attach one value to that button: a genre, a rating or a sort. A touch calls
 * ProcessOnClicked, which passes the button itself to OnClicked subscribers. Setting IsSelected
 * also raises a change notice for Style.
 */
using System;
using System.Windows;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A selectable button that shows a check mark when selected; its style follows IsSelected.
    /// </summary>
    public class CheckMarkButtonModel : ObservableModel
    {
        /// <summary>
        /// Readonly, so both styles are fixed after construction, and IsSelected is what picks
        /// between them.
        /// </summary>
        private readonly Style m_unselectedStyle;
        private readonly Style m_selectedStyle;
        private bool m_isSelected;

        public CheckMarkButtonModel(Style unselectedStyle, Style selectedStyle)
        {
            m_unselectedStyle = unselectedStyle;
            m_selectedStyle = selectedStyle;
        }

        public event Action<CheckMarkButtonModel> OnClicked;

        public string Text { get; set; }
        public string SmallText { get; set; }
        public Visibility Visibility { get; set; }
        public Thickness Margin { get; set; }
        public Thickness CheckMarkImageMargin { get; set; }
        public bool ShowArrow { get; set; }
        public bool ShowDownArrow { get; set; }
        public double TextMaxWidth { get; set; }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                Set(ref m_isSelected, value);
                // Style has no setter or field of its own, so its change notice has to be raised
                // here each time IsSelected is set.
                OnPropertyChanged(nameof(Style));
            }
        }

        /// <summary>
        /// With IsSelected false, this returns the unselected style given to the constructor, even
        /// if that style was null.
        /// </summary>
        public Style Style => IsSelected ? m_selectedStyle : m_unselectedStyle;

        public void ProcessOnClicked()
        {
            // Passes this button, so one handler can serve many buttons and read a subclass's
            // Genre, Rating or Sort.
            OnClicked?.Invoke(this);
        }
    }

    public class GenreButtonModel : CheckMarkButtonModel
    {
        public GenreButtonModel(Style unselectedStyle, Style selectedStyle) : base(unselectedStyle, selectedStyle)
        {
        }

        public Genres Genre { get; set; }
    }

    public class RatingButtonModel : CheckMarkButtonModel
    {
        public RatingButtonModel(Style unselectedStyle, Style selectedStyle) : base(unselectedStyle, selectedStyle)
        {
        }

        public Ratings Rating { get; set; }
    }

    public class SortButtonModel : CheckMarkButtonModel
    {
        public SortButtonModel(Style unselectedStyle, Style selectedStyle) : base(unselectedStyle, selectedStyle)
        {
        }

        public BrowseSort Sort { get; set; }
    }
}
