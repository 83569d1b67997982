using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Promotion;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A line of text with its style, and an optional asterisk pointing to a legal footnote.
    /// </summary>
    public class StyledTextModel
    {
        public string Text { get; set; }
        public Style Style { get; set; }
        public string Asterisk { get; set; }
        public Style AsteriskStyle { get; set; }
    }

    /// <summary>
    /// The customer offers shown after the card swipe: one, two or three offers, their legal
    /// footnotes and the cancel button.
    /// </summary>
    public class PresentOffersViewModel
    {
        public ObservableCollection<OfferInfoModel> Offers { get; set; }
        public double OfferAreaHeight { get; set; }
        public Visibility BannerVisibility { get; set; }
        public string MultiChoiceBannerText { get; set; }
        public Visibility SingleOfferVisibility { get; set; }
        public Visibility MessageVisibility { get; set; }
        public string ExpirationText { get; set; }
        public Visibility ExpirationVisibility { get; set; }
        public string LegalText1 { get; set; }
        public string LegalText2 { get; set; }
        public Visibility LegalText2Visibility { get; set; }
        public string LegalText3 { get; set; }
        public Visibility LegalText3Visibility { get; set; }
        public string CancelButtonText { get; set; }
        public Visibility CancelButtonVisibility { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }

    /// <summary>
    /// One customer offer as shown: its text lines, image, perks icons and buttons, sized for the
    /// one-, two- or three-offer layout.
    /// </summary>
    public class OfferInfoModel
    {
        public CustomerOffer CustomerOffer { get; set; }
        public ObservableCollection<StyledTextModel> StyledTextLines { get; set; }
        public string BannerText { get; set; }
        public Visibility BannerVisibility { get; set; }
        public string MessageText { get; set; }
        public Style MessageTextStyle { get; set; }
        public Visibility MessageTextVisibility { get; set; }
        public BitmapImage Image { get; set; }
        public Visibility ImageVisibility { get; set; }
        public Visibility PerksIconsVisibility { get; set; }
        public string PerksFreeRentalText { get; set; }
        public string PerksDealsText { get; set; }
        public string PerksBdayGiftText { get; set; }
        public HorizontalAlignment TextHorizontalAlignment { get; set; }
        public double TopMargin { get; set; }
        public int ControlWidth { get; set; }
        public int ControlHeight { get; set; }
        public Visibility OneUpVisibility { get; set; }
        public Visibility TwoUpVisibility { get; set; }
        public Visibility ThreeUpVisibility { get; set; }
        public string ContinueButtonText { get; set; }
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }
        public string CancelButtonText { get; set; }
        public Visibility CancelButtonVisibility { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
    }

    /// <summary>
    /// Confirms leaving a customer offer; CallbackExecuted lets only the first answer count.
    /// </summary>
    public class OfferAbandonConfirmModel
    {
        public Visibility TitleVisibility { get; set; }
        public string MessageText { get; set; }
        public Visibility MessageVisibility { get; set; }
        public string SubMessageText { get; set; }
        public Visibility SubMessageTextVisibility { get; set; }
        public string OkButtonText { get; set; }
        public Visibility OkButtonVisibility { get; set; }
        public DynamicRoutedCommand OkButtonCommand { get; set; }
        public bool CallbackExecuted { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }
}
