/*
 * Holds the data behind two Brarito+ offer screens, the offer detail and the choice between two
 * tiers. Both classes are plain property bags with no base type and no change notification, so
 * assigning a property after the view has bound to it raises no event to refresh the screen. Their
 * commands are DynamicRoutedCommand instances, which do nothing until a handler is registered on
 * them.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The Brarito+ offer detail: the plan's texts and benefits, box art of new movies (BoxArt1 to
    /// BoxArt7, set by name), and the accept, back and terms buttons.
    /// </summary>
    public class BraritoPlusOfferDetailViewModel
    {
        /// <summary>
        /// Nothing in this class reads the product; its texts are held in the separate string
        /// properties below.
        /// </summary>
        public IBraritoPlusSubscriptionProduct BraritoPlusSubscriptionProduct { get; set; }
        /// <summary>
        /// A command assigned here without a registered handler reports that it cannot execute, so
        /// its button stays disabled.
        /// </summary>
        public DynamicRoutedCommand AcceptButtonCommand { get; set; }
        public DynamicRoutedCommand BackButtonCommand { get; set; }
        public DynamicRoutedCommand TermsButtonCommand { get; set; }
        public string AcceptButtonText { get; set; }
        public string AcceptButtonLegalText { get; set; }
        public string BackButtonText { get; set; }
        /// <summary>
        /// Left unset this is Visibility.Visible, the enum's zero value, so the back button shows
        /// unless it is set to Collapsed or Hidden.
        /// </summary>
        public Visibility BackButtonVisibility { get; set; }
        public string TermsButtonText { get; set; }
        /// <summary>
        /// Left unset this is a Thickness of 0 on all four sides.
        /// </summary>
        public Thickness MainStackPanelMargin { get; set; }
        public string TitleText { get; set; }
        public string SubtitleText { get; set; }
        public string LegalText { get; set; }
        public string Benefit1HeaderText { get; set; }
        public string Benefit1DetailText { get; set; }
        public string Benefit2HeaderText { get; set; }
        public string Benefit2DetailText { get; set; }
        public string Benefit3HeaderText { get; set; }
        public string Benefit3DetailText { get; set; }
        /// <summary>
        /// Defaults to Visible like every Visibility here, so a third benefit with null texts still
        /// takes its place unless hidden.
        /// </summary>
        public Visibility Benefit3Visibility { get; set; }
        public string BoxArtHeaderText { get; set; }
        /// <summary>
        /// The top and bottom rows are switched apart from the BoxArtNVisibility values, so hiding
        /// a row keeps its images set.
        /// </summary>
        public Visibility TopBoxArtDisplayVisibility { get; set; }
        public Visibility BottomBoxArtDisplayVisibility { get; set; }
        /// <summary>
        /// Each of BoxArt1 to BoxArt7 pairs with its own visibility; an unset image is null while
        /// its visibility stays Visible.
        /// </summary>
        public BitmapImage BoxArt1 { get; set; }
        public Visibility BoxArt1Visibility { get; set; }
        public BitmapImage BoxArt2 { get; set; }
        public Visibility BoxArt2Visibility { get; set; }
        public BitmapImage BoxArt3 { get; set; }
        public Visibility BoxArt3Visibility { get; set; }
        public BitmapImage BoxArt4 { get; set; }
        public Visibility BoxArt4Visibility { get; set; }
        public BitmapImage BoxArt5 { get; set; }
        public Visibility BoxArt5Visibility { get; set; }
        public BitmapImage BoxArt6 { get; set; }
        public Visibility BoxArt6Visibility { get; set; }
        public BitmapImage BoxArt7 { get; set; }
        public Visibility BoxArt7Visibility { get; set; }
    }

    /// <summary>
    /// The choice between the two Brarito+ tiers, with box art of popular new movies (BoxArt1 to
    /// BoxArt9, set by name).
    /// </summary>
    public class BraritoPlusOfferSelectionViewModel
    {
        /// <summary>
        /// Unlike the detail model, nothing here has a visibility, so every button and art slot is
        /// shown whatever it holds.
        /// </summary>
        public DynamicRoutedCommand BackButtonCommand { get; set; }
        public DynamicRoutedCommand TermsButtonCommand { get; set; }
        /// <summary>
        /// This command and both tier accept commands need their own registered handlers; each does
        /// nothing until registered.
        /// </summary>
        public DynamicRoutedCommand ScanQRCodeButtonCommand { get; set; }
        public DynamicRoutedCommand Tier1AcceptButtonCommand { get; set; }
        public DynamicRoutedCommand Tier2AcceptButtonCommand { get; set; }
        public string BackButtonText { get; set; }
        public string TermsButtonText { get; set; }
        public string LegalText { get; set; }
        public string NotReadyYetText { get; set; }
        public string ScanQRCodeButtonText { get; set; }
        /// <summary>
        /// Tier 1 has two bullet texts and tier 2 has three, and each tier has its own accept
        /// command and button text.
        /// </summary>
        public string Tier1TitleText { get; set; }
        public string Tier1SubtitleText { get; set; }
        public string Tier1Bullet1Text { get; set; }
        public string Tier1Bullet2Text { get; set; }
        public string Tier1AcceptButtonText { get; set; }
        public string Tier2TitleText { get; set; }
        public string Tier2SubtitleText { get; set; }
        public string Tier2Bullet1Text { get; set; }
        public string Tier2Bullet2Text { get; set; }
        public string Tier2Bullet3Text { get; set; }
        public string Tier2AcceptButtonText { get; set; }
        /// <summary>
        /// An unset BoxArt1 to BoxArt9 is null, and an Image bound to a null source draws nothing
        /// in that slot.
        /// </summary>
        public BitmapImage BoxArt1 { get; set; }
        public BitmapImage BoxArt2 { get; set; }
        public BitmapImage BoxArt3 { get; set; }
        public BitmapImage BoxArt4 { get; set; }
        public BitmapImage BoxArt5 { get; set; }
        public BitmapImage BoxArt6 { get; set; }
        public BitmapImage BoxArt7 { get; set; }
        public BitmapImage BoxArt8 { get; set; }
        public BitmapImage BoxArt9 { get; set; }
    }
}
