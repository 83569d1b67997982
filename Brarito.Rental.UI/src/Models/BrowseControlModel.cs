/*
 * Holds the browse items and a current page number counted from 1, and works out the page count
 * and the items shown from RowCount times ColumnCount on each read. Replacing BrowseItems resets
 * to page 1 and raises change notices only; SetPageNumber clamps the page, then raises
 * OnPageChanged and OnNotifyBrowseItemsShown in that order. The Process methods only pass item
 * touches on to their events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brarito.Rental.Model.Browse;

namespace Brarito.Rental.UI.Models
{
    public enum BrowseLayoutDirection
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// A paged grid of browse items, RowCount by ColumnCount on each page. Changing the page tells
    /// the subscribers which page was left and which items are now shown.
    /// </summary>
    public class BrowseControlModel : ObservableModel
    {
        public event BrowseItemModelEvent OnAddBrowseItemModel;
        public event BrowseItemModelEvent OnBrowseItemModelSelected;
        public event BrowseItemModelEvent OnCancelBrowseItemModel;
        public event Action<List<IBrowseItemModel>, object> OnNotifyBrowseItemsShown;
        public event Action<int, int, PageChangeSource> OnPageChanged;

        private List<IBrowseItemModel> m_browseItems = new List<IBrowseItemModel>();
        private int m_pageNumber = 1;
        private string m_pageNumberText;

        public int RowCount { get; set; } = 1;
        public int ColumnCount { get; set; } = 1;
        public BrowseLayoutDirection LayoutDirection { get; set; }
        public Color BackgroundColor { get; set; }
        public Thickness Margin { get; set; }
        public Thickness BrowseItemMargin { get; set; }
        public Visibility BorderShadowVisibility { get; set; }
        public Visibility PageNumberVisibility { get; set; }
        public Visibility BottomPageNumberVisibility { get; set; }
        public bool ShowBorderItems { get; set; }
        public bool ShowPaddles { get; set; }
        public bool UseFullPageWidth { get; set; }
        public double PaddleOverlapWidth { get; set; }
        public bool ShowNoResultsMessage { get; set; }
        public string NoResultsText { get; set; }
        public List<Control> BrowseControls { get; set; }

        public string PageNumberText { get => m_pageNumberText; set => Set(ref m_pageNumberText, value); }

        /// <summary>
        /// Setting the items goes back to the first page.
        /// </summary>
        public List<IBrowseItemModel> BrowseItems
        {
            get { return m_browseItems; }
            set
            {
                // A null list is stored as an empty one, so Count and Skip in the derived
                // properties never meet null.
                Set(ref m_browseItems, value ?? new List<IBrowseItemModel>());
                // Resetting the page here raises only property notices; OnPageChanged and
                // OnNotifyBrowseItemsShown come only from SetPageNumber.
                m_pageNumber = 1;
                // The page values are computed on each read, so they need their own notices when
                // the list changes.
                OnPropertyChanged(nameof(PageNumber));
                OnPropertyChanged(nameof(TotalPages));
                OnPropertyChanged(nameof(CurrentPageItems));
            }
        }

        /// <summary>
        /// Clamped to at least 1, so a zero or negative row or column count cannot cause a division
        /// by zero in the page math.
        /// </summary>
        public int VisibleItemCount => Math.Max(1, RowCount * ColumnCount);

        /// <summary>
        /// Rounds up: 7 items at 3 per page gives (7 + 2) / 3 = 3 pages. An empty list gives 0,
        /// raised to 1, so there is always a page 1.
        /// </summary>
        public int TotalPages => Math.Max(1, (BrowseItems.Count + VisibleItemCount - 1) / VisibleItemCount);

        public int PageNumber => m_pageNumber;

        public int ItemsPerPage => VisibleItemCount;

        public int ItemsOnCurrentPage => CurrentPageItems.Count;

        /// <summary>
        /// The page (from 1) that shows the item at that index.
        /// </summary>
        public int GetPageOfBrowseItemIndex(int index)
        {
            // A negative index counts as 0. Index 6 at 3 per page gives 6 / 3 + 1 = page 3.
            return Math.Max(index, 0) / VisibleItemCount + 1;
        }

        /// <summary>
        /// Moves from one page to another, as the page buttons do.
        /// </summary>
        public void ProcessPageChanged(int fromPageNumber, int toPageNumber, PageChangeSource pageChangeSource)
        {
            // Goes through SetPageNumber, so the same clamping and events apply to page button
            // moves.
            SetPageNumber(toPageNumber, pageChangeSource);
        }

        /// <summary>
        /// Builds a new list on each read. Page 2 at 3 per page skips 3 items and takes up to 3, so
        /// the last page may be shorter.
        /// </summary>
        public List<IBrowseItemModel> CurrentPageItems => BrowseItems.Skip((PageNumber - 1) * VisibleItemCount).Take(VisibleItemCount).ToList();

        /// <summary>
        /// Shows the page (kept between 1 and TotalPages) and reports the change and the items
        /// shown, with the source as the parameter.
        /// </summary>
        public void SetPageNumber(int pageNumber, PageChangeSource pageChangeSource)
        {
            // Taken before clamping, so OnPageChanged reports the page that was left.
            int previousPageNumber = m_pageNumber;
            // Kept between 1 and TotalPages: asking for page 10 of 3 shows page 3, and asking for
            // 0 shows page 1.
            m_pageNumber = Math.Min(Math.Max(pageNumber, 1), TotalPages);
            OnPropertyChanged(nameof(PageNumber));
            OnPropertyChanged(nameof(CurrentPageItems));
            // Raised even when the clamped page equals the previous one.
            OnPageChanged?.Invoke(previousPageNumber, m_pageNumber, pageChangeSource);
            // Read after m_pageNumber is updated, so the list is the new page; the source is
            // passed as the object argument.
            OnNotifyBrowseItemsShown?.Invoke(CurrentPageItems, pageChangeSource);
        }

        public void ProcessAddBrowseItemModel(IBrowseItemModel browseItemModel, object parameter = null)
        {
            OnAddBrowseItemModel?.Invoke(browseItemModel, parameter);
        }

        public void ProcessBrowseItemModelSelected(IBrowseItemModel browseItemModel, object parameter = null)
        {
            OnBrowseItemModelSelected?.Invoke(browseItemModel, parameter);
        }

        public void ProcessCancelBrowseItemModel(IBrowseItemModel browseItemModel, object parameter)
        {
            OnCancelBrowseItemModel?.Invoke(browseItemModel, parameter);
        }
    }
}
