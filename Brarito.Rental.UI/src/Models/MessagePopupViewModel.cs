/*
 * Holds the data of one message popup: texts, styles, visibilities, an optional content control,
 * two button actions and a timeout action. Only BackgroundOpacity, CountdownTimerText and
 * CountdownTimerGridVisibility raise change notices. Every other property is a plain
 * auto-property, so it must be filled in before the view binds; a later change to it does not
 * update a view already showing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The message popup: title, message or content control, up to two buttons with their styles,
    /// the timeout with its action, and the countdown shown in zero-touch mode.
    /// </summary>
    public class MessagePopupViewModel : ObservableModel
    {
        /// <summary>
        /// Backing fields of the only three properties that notify, so these can change while the
        /// popup is open.
        /// </summary>
        private double m_backgroundOpacity;
        private string m_countdownTimerText;
        private Visibility m_countdownTimerGridVisibility;

        public string Title { get; set; }
        public string Message { get; set; }
        public Style TitleStyle { get; set; }
        public Style MessageStyle { get; set; }
        public string Button1Text { get; set; }
        public Style Button1TextStyle { get; set; }
        public Style Button1Style { get; set; }
        public Visibility Button1Visibility { get; set; }
        public string Button2Text { get; set; }
        public Style Button2TextStyle { get; set; }
        public Style Button2Style { get; set; }
        public Visibility Button2Visibility { get; set; }
        public Style ButtonGridStyle { get; set; }
        public Style InnerGridStyle { get; set; }
        public Style FloatingButtonGridStyle { get; set; }
        public Style MessageDockPanelStyle { get; set; }
        public Visibility ButtonGridSeparatorLineVisibility { get; set; }
        public UserControl ContentUserControl { get; set; }
        public string BorderBrushColor { get; set; }
        public Thickness MainGridMargin { get; set; }
        public Visibility FixedSizeGridVisibility { get; set; }
        public Visibility AutoSizedGridVisibility { get; set; }

        /// <summary>
        /// Milliseconds before the popup times out; zero or less means never.
        /// </summary>
        public int TimeOut { get; set; }
        /// <summary>
        /// These are plain delegate properties, not events, so each holds one action; assigning
        /// another replaces the previous one.
        /// </summary>
        public Action OnButton1Clicked { get; set; }
        public Action OnButton2Clicked { get; set; }
        public Action OnTimeOut { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        /// <summary>
        /// Set notifies on every assignment, even with an unchanged value, so each countdown update
        /// refreshes the bound text.
        /// </summary>
        public double BackgroundOpacity { get => m_backgroundOpacity; set => Set(ref m_backgroundOpacity, value); }
        public string CountdownTimerText { get => m_countdownTimerText; set => Set(ref m_countdownTimerText, value); }
        public Visibility CountdownTimerGridVisibility { get => m_countdownTimerGridVisibility; set => Set(ref m_countdownTimerGridVisibility, value); }
    }
}
