/*
 * Holds the data of the Brarito+ terms acceptance screen. Fixed texts and commands are plain
 * properties, while the three values that change as the screen shows (accept text, whether accept
 * is enabled, check mark visibility) are dependency properties, so bindings see every change;
 * their wrappers run each get and set on the object's Dispatcher.
 */
using System;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// Data for the Brarito+ terms acceptance screen; acceptance is shown by the check mark and the
    /// accept button, which change while the screen shows.
    /// </summary>
    public class BraritoPlusTermsAcceptanceViewModel : DependencyObject
    {
        /// <summary>
        /// A public field rather than a property, so it can't serve as a binding source; it is null
        /// until assigned, and callers invoke it to get the screen's speech control.
        /// </summary>
        public Func<ISpeechControl> OnGetSpeechControl;

        public DynamicRoutedCommand CheckMarkCommand { get; set; }
        public DynamicRoutedCommand AcceptButtonCommand { get; set; }
        public DynamicRoutedCommand BackButtonCommand { get; set; }
        public DynamicRoutedCommand TermsAndPrivacyButtonCommand { get; set; }
        public string TitleText { get; set; }
        public string SubtitleText { get; set; }
        public string EmailText { get; set; }
        public string TermsHeader { get; set; }
        public string TermsText { get; set; }
        public IBraritoPlusSubscriptionProduct BraritoPlusSubscriptionProduct { get; set; }

        /// <summary>
        /// Defaults: accept disabled, check mark Hidden so it still takes its layout space, and
        /// accept text null, so the screen opens unaccepted.
        /// </summary>
        public static readonly DependencyProperty AcceptButtonIsEnabledProperty =
            DependencyProperty.Register("AcceptButtonIsEnabled", typeof(bool), typeof(BraritoPlusTermsAcceptanceViewModel),
                new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CheckMarkVisibilityProperty =
            DependencyProperty.Register("CheckMarkVisibility", typeof(Visibility), typeof(BraritoPlusTermsAcceptanceViewModel),
                new FrameworkPropertyMetadata(Visibility.Hidden));
        public static readonly DependencyProperty AcceptButtonTextProperty =
            DependencyProperty.Register("AcceptButtonText", typeof(string), typeof(BraritoPlusTermsAcceptanceViewModel),
                new FrameworkPropertyMetadata(null));

        public string AcceptButtonText
        {
            // Dispatcher.Invoke blocks until the UI thread runs the call, so these can be used
            // from any thread, but a caller off that thread waits while it is busy.
            get { return Dispatcher.Invoke(() => (string)GetValue(AcceptButtonTextProperty)); }
            set { Dispatcher.Invoke(() => SetValue(AcceptButtonTextProperty, value)); }
        }

        public bool AcceptButtonIsEnabled
        {
            get { return Dispatcher.Invoke(() => (bool)GetValue(AcceptButtonIsEnabledProperty)); }
            set { Dispatcher.Invoke(() => SetValue(AcceptButtonIsEnabledProperty, value)); }
        }

        public Visibility CheckMarkVisibility
        {
            get { return Dispatcher.Invoke(() => (Visibility)GetValue(CheckMarkVisibilityProperty)); }
            set { Dispatcher.Invoke(() => SetValue(CheckMarkVisibilityProperty, value)); }
        }
    }
}
