/*
 * Carries the texts, styles, header image and button commands of the sign-in choice view. It has
 * no methods and raises no events, so what each button does comes only from the
 * DynamicRoutedCommand the owner assigns to it. Every value is set from outside, and no change is
 * announced to the view after binding.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The sign-in choice view: sign in by e-mail and password, phone and PIN or the mobile pass,
    /// or sign up; its texts, header image and buttons.
    /// </summary>
    public class SignInViewModel
    {
        public BitmapImage HeaderImage { get; set; }
        public Style HeaderImageStyle { get; set; }
        public string HeaderLabelText { get; set; }
        public string RegisteredTrademarkSymbol { get; set; }
        public string SignInLabelText { get; set; }
        public string AlreadyMemberText { get; set; }
        public string MessageText { get; set; }
        /// <summary>
        /// Left unset, MessageTextVisibility, BulletVisibility and InfoButtonVisibility default to
        /// Visible.
        /// </summary>
        public Visibility MessageTextVisibility { get; set; }
        public string Bullet1Text { get; set; }
        public string Bullet2Text { get; set; }
        public string Bullet3Text { get; set; }
        public Visibility BulletVisibility { get; set; }
        public string BottomMessageText { get; set; }
        public string LegalText { get; set; }
        public string PrivacyText { get; set; }
        public string MobileMessageText { get; set; }
        /// <summary>
        /// This defaults to false, so mobile sign-in starts off unless the owner enables it. It is
        /// separate from MobileSignInButtonText and MobileSignInButtonCommand, which are still
        /// assigned on their own.
        /// </summary>
        public bool MobileSignInEnabled { get; set; }
        public Style ButtonTextStyle { get; set; }
        public string EmailAndPasswordButtonText { get; set; }
        public string PhoneAndPinButtonText { get; set; }
        public string MobileSignInButtonText { get; set; }
        public string SignUpButtonText { get; set; }
        public string InfoButtonText { get; set; }
        public Visibility InfoButtonVisibility { get; set; }
        public string TermsButtonText { get; set; }
        public string CancelButtonText { get; set; }
        /// <summary>
        /// One command per button. A command left unset stays null, and then that button has
        /// nothing of this model to call.
        /// </summary>
        public DynamicRoutedCommand EmailAndPasswordButtonCommand { get; set; }
        public DynamicRoutedCommand PhoneAndPinButtonCommand { get; set; }
        public DynamicRoutedCommand MobileSignInButtonCommand { get; set; }
        public DynamicRoutedCommand SignUpButtonCommand { get; set; }
        public DynamicRoutedCommand InfoButtonCommand { get; set; }
        public DynamicRoutedCommand TermsButtonCommand { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        /// <summary>
        /// The speech control is fetched through this delegate at the moment it is needed, not
        /// stored. It is null until the owner assigns it.
        /// </summary>
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }
}
