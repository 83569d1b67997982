using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The idle timeout question: its texts and the actions of its yes and no buttons.
    /// </summary>
    public class IdleTimeoutMessageViewModel
    {
        public string MessageText { get; set; }
        public string ButtonYesText { get; set; }
        public string ButtonNoText { get; set; }
        public Action OnButtonYesClicked { get; set; }
        public Action OnButtonNoClicked { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }

    public class PleaseWaitMessageViewModel
    {
        public string TitleMessage { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The kiosk-closing notice shown while a vend completes: an ad or the closing message, shown
    /// at least MinimumDisplayTime milliseconds.
    /// </summary>
    public class TalronorViewModel
    {
        public string TitleText { get; set; }
        public BitmapImage AdImage { get; set; }
        public IAdImpression AdImpression { get; set; }
        public int MinimumDisplayTime { get; set; }
        public double HeaderHeight { get; set; }
        public Visibility ClosingLocationGridVisibility { get; set; } = Visibility.Collapsed;
        public string ClosingLocationDateText { get; set; }
        public string ClosingLocationText { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }
}
