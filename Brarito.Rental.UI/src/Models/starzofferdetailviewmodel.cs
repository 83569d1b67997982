/*
 * Carries the texts, visibilities, commands and embedded offer control that a subscription offer
 * detail screen binds to. Most members are plain auto-properties with no change notification, so a
 * binding picks up a value only when it first reads it, and later assignments do not update the
 * screen. The back and scan-QR-code button visibilities are dependency properties instead, so
 * later changes do reach the bound UI, and their wrappers route every get and set through the
 * object's Dispatcher. The view gets its speech control through ProcessGetSpeechControl, which
 * asks the OnGetSpeechControl delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    public class StarzOfferDetailViewModel : DependencyObject
    {
        /// <summary>
        /// Supplied by whoever builds this model; it is the only source of the speech control the
        /// view reports.
        /// </summary>
        public Func<ISpeechControl> OnGetSpeechControl;

        public DynamicRoutedCommand BackButtonCommand { get; set; }
        public DynamicRoutedCommand AcceptButtonCommand { get; set; }
        public DynamicRoutedCommand ScanQRCodeButtonCommand { get; set; }
        public DynamicRoutedCommand TermsButtonCommand { get; set; }
        /// <summary>
        /// Placed into the view's container whenever the view's DataContext changes to this model.
        /// </summary>
        public UserControl OfferUserControl { get; set; }

        public ISpeechControl ProcessGetSpeechControl()
        {
            // Returns null when no delegate is attached.
            return OnGetSpeechControl?.Invoke();
        }

        public IStarzSubscriptionProduct StarzSubscriptionProduct { get; set; }


        public string TitleText { get; set; }
        public string TitleClause2Text { get; set; }
        public string TitleClause3Text { get; set; }
        public string SubtitleText { get; set; }
        public string SubtitleAsteriskText { get; set; }
        public string SubtitleClause2Text { get; set; }
        public string Subtitle2Text { get; set; }
        public Visibility Subtitle2Visibility { get; set; }
        public string RegisteredTrademarkSymbol { get; set; }
        public string Bullet1Text1 { get; set; }
        public string Bullet1Text2 { get; set; }
        public string Bullet2Text { get; set; }
        public string Bullet3Text { get; set; }
        public string LeftTitleText { get; set; }
        public string RightTitleText { get; set; }
        public string LeftSubtitleText { get; set; }
        public string RightSubtitleText { get; set; }
        public string LeftSubtitle2Text { get; set; }
        public string RightSubtitle2Text { get; set; }
        public string AcceptButtonText { get; set; }
        public string AcceptButtonLegalText { get; set; }
        public string NotReadyYetText { get; set; }
        public string ScanQRCodeButtonText { get; set; }
        public string TermsButton1Text { get; set; }
        public string TermsButton2Text { get; set; }
        public Visibility TermsButton1Visibility { get; set; }
        public Visibility TermsButton2Visibility { get; set; }
        public string BackButtonText { get; set; }
        public string LegalText { get; set; }

        /// <summary>
        /// Registered with a default of Visible, so the back button shows until someone sets
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty BackButtonVisibilityProperty =
            DependencyProperty.Register("BackButtonVisibility", typeof(Visibility), typeof(StarzOfferDetailViewModel),
                new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility BackButtonVisibility
        {
            // Dispatcher.Invoke runs the delegate synchronously on the thread that owns this
            // object, so a caller on another thread blocks until the value is read or written; on
            // the owning thread it runs directly.
            get { return Dispatcher.Invoke(() => (Visibility)GetValue(BackButtonVisibilityProperty)); }
            set { Dispatcher.Invoke(() => SetValue(BackButtonVisibilityProperty, value)); }
        }
        /// <summary>
        /// Also defaults to Visible and uses the same dispatcher-marshalled wrapper as the back
        /// button.
        /// </summary>
        public static readonly DependencyProperty ScanQRCodeButtonVisibilityProperty =
            DependencyProperty.Register("ScanQRCodeButtonVisibility", typeof(Visibility), typeof(StarzOfferDetailViewModel),
                new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility ScanQRCodeButtonVisibility
        {
            get { return Dispatcher.Invoke(() => (Visibility)GetValue(ScanQRCodeButtonVisibilityProperty)); }
            set { Dispatcher.Invoke(() => SetValue(ScanQRCodeButtonVisibilityProperty, value)); }
        }
     }
}
