using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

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
        public Visibility PerksIconsVisibility { get; set; } = Visibility.Collapsed;
        public string PerksFreeRentalText { get; set; }
        public string PerksDealsText { get; set; }
        public string PerksBdayGiftText { get; set; }
        public string ContinueButtonText { get; set; }
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }
        public Action ContinueAction { get; set; }
        public Action<AnalyticsTypes> AnalyticsAction { get; set; }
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
        public event Action OnYesButtonClicked;
        public event Action OnNoThanksButtonClicked;

        public string MessageText { get; set; }
        public string YesButtonText { get; set; }
        public string NoThanksButtonText { get; set; }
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
        public Action OnGotItButtonClicked { get; set; }
        public Action OnTimeout { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }
}
