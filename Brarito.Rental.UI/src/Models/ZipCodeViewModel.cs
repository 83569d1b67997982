using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The zip code entry: the digits typed on the keypad, the texts, an optional ad and the next
    /// button, enabled by the controller once RequiredLength digits are typed.
    /// </summary>
    public class ZipCodeViewModel : ObservableModel
    {
        private string m_displayText;
        private bool m_isNextButtonEnabled;

        public KeypadModel KeypadModel { get; set; }
        public int RequiredLength { get; set; }
        public string HeaderLabelText { get; set; }
        public string Header2LabelText { get; set; }
        public string Note1LabelText { get; set; }
        public string Note2LabelText { get; set; }
        public string NextButtonText { get; set; }
        public BitmapImage AdImageSource { get; set; }
        public Visibility AdImageVisibility { get; set; }
        public IAdImpression AdImpression { get; set; }
        public Thickness StackPanelMargin { get; set; }
        public Action<string> OnNextButtonClicked { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public string DisplayText { get => m_displayText; set => Set(ref m_displayText, value); }
        public bool IsNextButtonEnabled { get => m_isNextButtonEnabled; set => Set(ref m_isNextButtonEnabled, value); }

        /// <summary>
        /// The typed digits spaced apart, so speech reads them one by one.
        /// </summary>
        public string TTSDisplayText => string.Join(" ", (DisplayText ?? string.Empty).ToCharArray());

        public void ProcessOnNextButtonClicked(string zipCode)
        {
            OnNextButtonClicked?.Invoke(zipCode);
        }
    }
}
