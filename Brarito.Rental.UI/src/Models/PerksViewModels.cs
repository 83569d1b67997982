/*
 * Holds the data and button hooks for the perks screens: the thanks view, the sign-up offer, the
 * e-mail opt-in prompt, the disc-return tutorial, the sign-up info popup and the member perks
 * popup. A builder fills the texts, images and layout values. The view binds to them and sends
 * button presses back through commands, actions or events. Each model carries a delegate the view
 * calls to get a speech control when it needs one. Only the opt-in model has methods, which raise
 * its events.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The perks thanks view: its texts and image, the perks icons, and the continue button.
    /// </summary>
    public class PerksThanksViewModel
    {
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string CommentText { get; set; }
        public Thickness TitleMargin { get; set; }
        public BitmapImage DisplayImage { get; set; }
        /// <summary>
        /// Starts as Collapsed, so the icons and the three perks texts below stay hidden until a
        /// builder sets this to Visible.
        /// </summary>
        public Visibility PerksIconsVisibility { get; set; } = Visibility.Collapsed;
        public string PerksFreeRentalText { get; set; }
        public string PerksDealsText { get; set; }
        public string PerksBdayGiftText { get; set; }
        public string ContinueButtonText { get; set; }
        /// <summary>
        /// The command is what the button binds to; ContinueAction is a separate delegate, so
        /// setting one does not set the other.
        /// </summary>
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }
        public Action ContinueAction { get; set; }
        /// <summary>
        /// Takes the AnalyticsTypes value to report, letting the view log an event without knowing
        /// where it goes.
        /// </summary>
        public Action<AnalyticsTypes> AnalyticsAction { get; set; }
        /// <summary>
        /// A factory, not a stored control: the view calls it to get a speech control, and calling
        /// it while it is unset throws NullReferenceException.
        /// </summary>
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The perks sign-up offer: texts, terms and the accept, back and terms buttons.
    /// </summary>
    public class PerksConfirmViewModel
    {
        public string TitleText { get; set; }
        public Style TitleStyle { get; set; }
        public string MessageText { get; set; }
        public string TermsText { get; set; }
        public string LegalText { get; set; }
        public string AcceptButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string TermsButtonText { get; set; }
        public DynamicRoutedCommand AcceptButtonCommand { get; set; }
        public DynamicRoutedCommand BackButtonCommand { get; set; }
        public DynamicRoutedCommand TermsButtonCommand { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The e-mail marketing opt-in prompt; HasActionExecuted lets only the first answer count.
    /// </summary>
    public class EmailOptInViewModel
    {
        /// <summary>
        /// These events fire only through the two Process methods below; with no subscribers, a
        /// press does nothing.
        /// </summary>
        public event Action OnYesButtonClicked;
        public event Action OnNoThanksButtonClicked;

        public string MessageText { get; set; }
        public string YesButtonText { get; set; }
        public string NoThanksButtonText { get; set; }
        /// <summary>
        /// Neither Process method reads or sets this flag, so any first-answer-only check happens
        /// outside these methods.
        /// </summary>
        public bool HasActionExecuted { get; set; }

        public void ProcessOnYesButtonClicked()
        {
            OnYesButtonClicked?.Invoke();
        }

        public void ProcessOnNoThanksButtonClicked()
        {
            OnNoThanksButtonClicked?.Invoke();
        }
    }

    /// <summary>
    /// The disc return error with its three-part tutorial.
    /// </summary>
    public class AnimatedDiscReturnViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string TutorialPart1 { get; set; }
        public string TutorialPart2 { get; set; }
        public string TutorialPart3 { get; set; }
        public string GotItButtonText { get; set; }
        /// <summary>
        /// Plain delegates rather than events: assigning one replaces any handler set before it,
        /// and nothing in this class starts a timer for OnTimeout.
        /// </summary>
        public Action OnGotItButtonClicked { get; set; }
        public Action OnTimeout { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The perks sign-up information popup: how points are earned and used, and the OK button.
    /// </summary>
    public class PerksSignUpInfoPopupViewModel
    {
        public string TitleText { get; set; }
        public string BalanceHeading { get; set; }
        public string EarnHeading { get; set; }
        public string EarnOption1Desc { get; set; }
        public string EarnOption2Desc { get; set; }
        public string EarnOption3Desc { get; set; }
        public string EarnOption4Desc { get; set; }
        /// <summary>
        /// Only the fourth earn option has its own visibility, so it can be hidden while the first
        /// three always get their texts.
        /// </summary>
        public Visibility EarnOption4DescVisibility { get; set; }
        public string UseHeading { get; set; }
        public string UseOption1Desc { get; set; }
        public string UseOption2Desc { get; set; }
        public string VisitHeading { get; set; }
        public string OKButtonText { get; set; }
        public HorizontalAlignment OKButtonHorizontalAlignment { get; set; }
        public DynamicRoutedCommand OKButtonCommand { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The member perks popup: the member's tier, its benefits and what keeps or reaches the next
    /// tier.
    /// </summary>
    public class MemberPerksPopupViewModel
    {
        public string Title { get; set; }
        public TierType MemberTier { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until a builder assigns a collection.
        /// </summary>
        public ObservableCollection<string> BulletPoints { get; set; }
        public string NextLevelRentals { get; set; }
        public string CancelButtonText { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }
}
