using System;
using System.Windows;
using System.Windows.Media;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The Brarito+ tooltip on the browse view; a touch goes to the subscribers.
    /// </summary>
    public class BrowseBraritoPlusTooltipModel
    {
        public event Action<BrowseBraritoPlusTooltipModel> OnBrowseBraritoPlusTooltipUserControlClicked;

        public string Text { get; set; }
        public Thickness BrowseBraritoPlusTooltipUserControlMargin { get; set; }
        public Visibility BrowseBraritoPlusTooltipUserControlVisibility { get; set; }

        public void ProcessOnBrowseBraritoPlusTooltipUserControlClicked()
        {
            OnBrowseBraritoPlusTooltipUserControlClicked?.Invoke(this);
        }
    }

    /// <summary>
    /// One entry of a group selection bar; its text style and background follow IsEnabled and
    /// IsSelected.
    /// </summary>
    public class DisplayGroupSelectionItemModel : ObservableModel
    {
        private bool m_isEnabled;
        private bool m_isSelected;

        public string Name { get; set; }
        public Style EnableTextStyle { get; set; }
        public Style DisabledTextStyle { get; set; }
        public Brush SelectedBackgroundBrush { get; set; }
        public Brush UnselectedBackgroundBrusch { get; set; }

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set
            {
                Set(ref m_isEnabled, value);
                OnPropertyChanged(nameof(TextStyle));
            }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                Set(ref m_isSelected, value);
                OnPropertyChanged(nameof(BackgroundBrush));
            }
        }

        public Style TextStyle => IsEnabled ? EnableTextStyle : DisabledTextStyle;

        public Brush BackgroundBrush => IsSelected ? SelectedBackgroundBrush : UnselectedBackgroundBrusch;
    }

    /// <summary>
    /// An image shown for DisplayDuration (unset: the view's default) that runs ClickAction when
    /// touched.
    /// </summary>
    public class ClickableImageModel
    {
        public string ImageUrl { get; set; }
        public Action ClickAction { get; set; }
        public int? DisplayDuration { get; set; }
    }
}
