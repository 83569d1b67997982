using System;
using System.Collections.ObjectModel;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A format button: its text lines, the format it picks, and its style.
    /// </summary>
    public class FormatButtonData
    {
        public FormatButtonData(string text, TitleType format, Style style = null, string line2Text = null, bool isEnabled = true)
        {
            Text = text;
            Format = format;
            Style = style;
            Line2Text = line2Text;
            IsEnabled = isEnabled;
        }

        public string Text { get; set; }
        public TitleType Format { get; set; }
        public Style Style { get; set; }
        public string Line2Text { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// A rental format button of the title details; line one starts as the button text.
    /// </summary>
    public class TilteDetailRentalFormatButtonData : FormatButtonData
    {
        public TilteDetailRentalFormatButtonData(string text, TitleType format, string line2Text, bool isEnabled) : base(text, format, null, line2Text, isEnabled)
        {
            Line1Text = text;
        }

        public string Line1Text { get; set; }
    }

    /// <summary>
    /// The popup picking a format (and, for purchases, the buy button); its buttons stay in
    /// ButtonData across openings until the controller clears them.
    /// </summary>
    public class FormatSelectionPopupViewModel
    {
        public ObservableCollection<FormatButtonData> ButtonData { get; set; } = new ObservableCollection<FormatButtonData>();
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string CancelButtonText { get; set; }
        public double DialogWidth { get; set; }
        public string DigitalCodeInfoText { get; set; }
        public string PurchaseButtonText { get; set; }
        public string PurchaseButtonLine2Text { get; set; }
        public Thickness PurchaseButtonMargin { get; set; }
        public Visibility PurchaseButtonVisibility { get; set; } = Visibility.Collapsed;
        public Action<TitleType> OnFormatButtonClicked { get; set; }
        public Action OnCancelButtonClicked { get; set; }
        public Action OnPurchaseButtonClicked { get; set; }
        public Action OnDigitalCodeInfoButtonClicked { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public void ProcessFormatButtonClicked(TitleType format)
        {
            OnFormatButtonClicked?.Invoke(format);
        }

        public void ProcessCancelButtonClicked()
        {
            OnCancelButtonClicked?.Invoke();
        }

        public void ProcessPurchaseButtonClicked()
        {
            OnPurchaseButtonClicked?.Invoke();
        }

        public void ProcessDigitalCodeInfoButtonClicked()
        {
            OnDigitalCodeInfoButtonClicked?.Invoke();
        }
    }
}
