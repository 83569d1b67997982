using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A simple message view: title, message, comment and footer texts, an optional banner ad, up
    /// to three buttons and an optional check box.
    /// </summary>
    public class SimpleModel
    {
        private bool m_checkboxChecked;

        public SimpleInfo Info { get; set; }
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string CommentText { get; set; }
        public string FooterText { get; set; }
        public string ContinueButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string OtherButtonText { get; set; }
        public BitmapImage BannerImage { get; set; }
        public Visibility BannerImageVisibility { get; set; }
        public IAdImpression AdImpression { get; set; }
        public Action ContinueAction { get; set; }
        public Action CancelAction { get; set; }
        public Action OtherAction { get; set; }
        public Action<bool> CheckBoxChangedAction { get; set; }
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public DynamicRoutedCommand OtherButtonCommand { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }

        /// <summary>
        /// Set by the view's check box; each change goes to CheckBoxChangedAction.
        /// </summary>
        public bool CheckboxChecked
        {
            get { return m_checkboxChecked; }
            set
            {
                m_checkboxChecked = value;
                CheckBoxChangedAction?.Invoke(value);
            }
        }
    }
}
