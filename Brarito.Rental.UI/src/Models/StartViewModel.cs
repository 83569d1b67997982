/*
 * Holds everything the start view binds to, plus three sub-models: the title carousel, the test
 * carousel and the marketing screen saver. Each button, toggle and banner press reaches the
 * controller the same way: the view calls a Process method, which raises the matching event. Which
 * layout is shown is picked by independent Use flags, and every string, brush and style comes from
 * outside. The sub-models are created with the start model, so the view can bind into them before
 * anything is assigned. CarouselModel also keeps its overlay model's visibility in step with the
 * visibility events it forwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.Browse;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// None is the first member, so a new StartViewModel has BannerType None until it is set.
    /// BannerVisibility is separate and defaults to Visible, so the two have to be set together.
    /// </summary>
    public enum StartViewBannerType
    {
        None,
        Ad,
        ADAAd,
        BluRayRentals,
        Games
    }

    /// <summary>
    /// The start view: its layout variant, the carousel, screen saver and burn-in parts, the
    /// banner, and the rent, buy, return, pickup, sign-in, help, language and accessibility
    /// buttons. Age is the time since the model was made.
    /// </summary>
    public class StartViewModel
    {
        public event Action OnBannerClicked;
        public event Action OnBuyMoviesButtonClicked;
        public event Action OnExitBurnInView;
        public event Action OnExitTestScreenSaver;
        public event Action OnHelpButtonClicked;
        public event Action OnPickupButtonClicked;
        public event Action OnRentAndBuyMoviesButtonClicked;
        public event Action OnRentMoviesButtonClicked;
        public event Action OnReturnButtonClicked;
        public event Action OnSignInButtonClicked;
        public event Action OnSignInButtonTooltipClicked;
        public event Action OnToggleADAMode;
        public event Action OnToggleLanguage;

        /// <summary>
        /// Taken once, when the instance is built, with local wall-clock time. For example, created
        /// at 10:00:00 and read at 10:00:30, Age is 30 seconds. If the clock is set back after
        /// creation, Age can come out negative.
        /// </summary>
        private readonly DateTime m_created = DateTime.Now;

        public TimeSpan Age => DateTime.Now - m_created;
        /// <summary>
        /// These three start as new instances, so the view can bind into them and controllers can
        /// subscribe to their events before any content is assigned.
        /// </summary>
        public CarouselModel CarouselModel { get; set; } = new CarouselModel();
        public CarouselTestModel CarouselTestModel { get; set; } = new CarouselTestModel();
        public MarketingScreenSaverModel ScreenSaverModel { get; set; } = new MarketingScreenSaverModel();
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
        public IAdImpression AdImpression { get; set; }
        public Visibility AdaButtonCheckmarkVisibility { get; set; }
        public string AdaButtonImageSource { get; set; }
        public Style AdaButtonStyle { get; set; }
        public Visibility AdaSignInVisibility { get; set; }
        public Brush AdaTurnedOnLabelBackgroundBrush { get; set; }
        public Brush AdaTurnedOnLabelForegroundBrush { get; set; }
        public string AdaTurnedOnLabelText { get; set; }
        public Visibility AdaTurnedOnLabelVisibility { get; set; }
        public string AllMoviesButtonImageSource { get; set; }
        public string AllMoviesButtonTextLine1 { get; set; }
        public string AllMoviesButtonTextLine2 { get; set; }
        public BitmapImage BannerImage { get; set; }
        public StartViewBannerType BannerType { get; set; }
        public Visibility BannerVisibility { get; set; }
        public string BurnInViewLabelText { get; set; }
        public Visibility BurnInVisibility { get; set; }
        public bool BuyMoviesEnabled { get; set; }
        public string BuyMoviesOrGamesButtonTextLine1 { get; set; }
        public string BuyMoviesOrGamesButtonTextLine2 { get; set; }
        public Visibility BuyMoviesOrGamesButtonVisibility { get; set; }
        /// <summary>
        /// Like every number here, this defaults to 0 until the owner sets it.
        /// </summary>
        public double CarouselGridRowHeight { get; set; }
        public Brush EllipseFillBrush { get; set; }
        public Style EspanolButtonStyle { get; set; }
        public Style ExtraLargeButtonTextStyle { get; set; }
        public Style ExtraLargePrimaryButtonStyle { get; set; }
        public Style ExtraLargeSecondaryButtonStyle { get; set; }
        public Brush HandicapButtonIconOffForegroundBrush { get; set; }
        public Brush HandicapButtonIconOnForegroundBrush { get; set; }
        public Style HandicapButtonStyle { get; set; }
        public Style HelpButtonStyle { get; set; }
        /// <summary>
        /// IsBurnInView and BurnInVisibility are separate settings. Setting one does not change the
        /// other.
        /// </summary>
        public bool IsBurnInView { get; set; }
        public bool IsReturnOnlyMode { get; set; }
        public Brush KioskClosingMessageForeground { get; set; }
        public string KioskClosingMessageText1 { get; set; }
        public string KioskClosingMessageText2 { get; set; }
        public Visibility KioskClosingMessageVisibility { get; set; }
        public Visibility LoadingTitlesImageVisibility { get; set; }
        public Brush MainGridBackground { get; set; }
        public Style MediumSecondaryButtonStyle { get; set; }
        public Brush NonBurnInBackgroundBrush { get; set; }
        public string PickUpButtonText { get; set; }
        public string PressToStartButtonImageSource { get; set; }
        public Visibility RentAndBuyMoviesButtonTextVisibility { get; set; }
        public Visibility RentAndBuyMoviesGamesTextVisibility { get; set; }
        public Visibility RentMoviesGamesTextVisibility { get; set; }
        public bool ReturnButtonEnabled { get; set; }
        public string ReturnButtonText { get; set; }
        /// <summary>
        /// An int that defaults to 0, chosen by the owner together with SecondaryButtonsMargin.
        /// </summary>
        public int SecondaryButtonsColumn { get; set; }
        public Thickness SecondaryButtonsMargin { get; set; }
        public bool SignInButtonEnabled { get; set; }
        public string SignInButtonTooltipText { get; set; }
        public Visibility SignInButtonTooltipVisibility { get; set; }
        public string SignInUpButtonSeparator { get; set; }
        public Visibility SignInVisibility { get; set; }
        public string SignUpButtonText { get; set; }
        public Brush TextBlockForegroundBrush { get; set; }
        public string ToggleLanguageButtonText { get; set; }
        public string ToggleSignInButtonText { get; set; }
        /// <summary>
        /// Independent flags that choose the layout variant. Each defaults to false, and nothing in
        /// this model stops more than one from being true at once.
        /// </summary>
        public bool UseClassicStartView { get; set; }
        public bool UseRentAndBuyTestStartView { get; set; }
        public bool UseScreenSaverStartView { get; set; }
        public bool UseTestScreenSaver { get; set; }
        public bool UseTestStartView { get; set; }

        /// <summary>
        /// The view's press handlers. Each only raises its event, and a press with no subscriber is
        /// lost.
        /// </summary>
        public void ProcessBuyMoviesButtonClick() => OnBuyMoviesButtonClicked?.Invoke();
        public void ProcessExitTestScreenSaver() => OnExitTestScreenSaver?.Invoke();
        public void ProcessHelpButtonClicked() => OnHelpButtonClicked?.Invoke();
        public void ProcessPickupButtonClick() => OnPickupButtonClicked?.Invoke();
        public void ProcessRentMovieButtonClick() => OnRentMoviesButtonClicked?.Invoke();
        public void ProcessReturnButtonClicked() => OnReturnButtonClicked?.Invoke();
        public void ProcessSignInButtonClicked() => OnSignInButtonClicked?.Invoke();
        public void ProcessOnBannerClicked() => OnBannerClicked?.Invoke();
        public void ProcessOnExitBurnInView() => OnExitBurnInView?.Invoke();
        public void ProcessOnRentAndBuyMoviesButtonClicked() => OnRentAndBuyMoviesButtonClicked?.Invoke();
        public void ProcessOnSignInButtonTooltipClicked() => OnSignInButtonTooltipClicked?.Invoke();
        public void ProcessOnToggleADAMode() => OnToggleADAMode?.Invoke();
        public void ProcessOnToggleLanguage() => OnToggleLanguage?.Invoke();
    }

    /// <summary>
    /// The start view carousel of titles, with the format overlay of a title rollup.
    /// </summary>
    public class CarouselModel
    {
        /// <summary>
        /// These events carry the item and the view's parameter unchanged. There is one overlay
        /// event per format, so the subscriber learns the chosen format from which event fired.
        /// </summary>
        public event BrowseItemModelEvent OnDisplayProductModelSelected;
        public event BrowseItemModelEvent OnAddDisplayProductModel;
        public event BrowseItemModelEvent OnTitleRollupOverlayAddDVD;
        public event BrowseItemModelEvent OnTitleRollupOverlayAddBluray;
        public event BrowseItemModelEvent OnTitleRollupOverlayAdd4kUhd;
        public event BrowseItemModelEvent OnTitleRollupOverlayCancel;
        public event BrowseItemModelEvent OnTitleRollupOverlayTimeout;
        public event Action<Visibility> OnTitleRollupOverlayVisibilityChange;

        public List<DisplayProductModel> CarouselDisplayProductModels { get; set; }
        /// <summary>
        /// Created with the carousel, so Visibility can be written on it by
        /// ProcessOnTitleRollupOverlayVisibilityChange before the owner assigns anything.
        /// </summary>
        public TitleRollupOverlayModel TitleRollupOverlayModel { get; set; } = new TitleRollupOverlayModel();
        public bool IsAnimationOn { get; set; }
        public bool ShowAddButton { get; set; }

        public void ProcessOnDisplayProductModelSelected(IBrowseItemModel item, object parameter) => OnDisplayProductModelSelected?.Invoke(item, parameter);
        public void ProcessOnAddDisplayProductModel(IBrowseItemModel item, object parameter) => OnAddDisplayProductModel?.Invoke(item, parameter);
        public void ProcessOnTitleRollupOverlayAddDVD(IBrowseItemModel item, object parameter) => OnTitleRollupOverlayAddDVD?.Invoke(item, parameter);
        public void ProcessOnTitleRollupOverlayAddBluray(IBrowseItemModel item, object parameter) => OnTitleRollupOverlayAddBluray?.Invoke(item, parameter);
        public void ProcessOnTitleRollupOverlayAdd4kUhd(IBrowseItemModel item, object parameter) => OnTitleRollupOverlayAdd4kUhd?.Invoke(item, parameter);
        public void ProcessOnTitleRollupOverlayCancel(IBrowseItemModel item, object parameter) => OnTitleRollupOverlayCancel?.Invoke(item, parameter);
        public void ProcessOnTitleRollupOverlayTimeout(IBrowseItemModel item, object parameter) => OnTitleRollupOverlayTimeout?.Invoke(item, parameter);

        /// <summary>
        /// Stores the new visibility before notifying. A subscriber that reads
        /// TitleRollupOverlayModel.Visibility inside the event therefore already sees the new
        /// value. The value is stored even when nobody is subscribed.
        /// </summary>
        public void ProcessOnTitleRollupOverlayVisibilityChange(Visibility visibility)
        {
            TitleRollupOverlayModel.Visibility = visibility;
            OnTitleRollupOverlayVisibilityChange?.Invoke(visibility);
        }
    }

    /// <summary>
    /// The rotating carousel of the start view layouts under test.
    /// </summary>
    public class CarouselTestModel
    {
        public event BrowseItemModelEvent OnDisplayProductModelSelected;

        /// <summary>
        /// Null until it is assigned. The rotation speed is set separately through RotationDelay.
        /// </summary>
        public List<DisplayProductModel> CarouselDisplayProductModels { get; set; }
        public Visibility CarouselVisibility { get; set; }
        public bool IsAnimationOn { get; set; }
        public bool IsDarkMode { get; set; }
        /// <summary>
        /// Plain flags set by the owner. Nothing in this model links them to the StartViewModel
        /// layout flags.
        /// </summary>
        public bool IsScreenSaverStartView { get; set; }
        public bool IsStartViewAdABTest { get; set; }

        /// <summary>
        /// Seconds each title stays in front.
        /// </summary>
        public int RotationDelay { get; set; }

        public void ProcessOnDisplayProductModelSelected(IBrowseItemModel item, object parameter) => OnDisplayProductModelSelected?.Invoke(item, parameter);
    }

    /// <summary>
    /// The marketing screen saver: images shown one after another, and the start button.
    /// </summary>
    public class MarketingScreenSaverModel
    {
        /// <summary>
        /// Null until it is assigned. Because it is an ObservableCollection, images added or
        /// removed afterwards are announced to the view, unlike a swap of the whole property.
        /// </summary>
        public ObservableCollection<ClickableImageModel> ImageModels { get; set; }
        public string StartButtonText { get; set; }
        public DynamicRoutedCommand BrowseCommand { get; set; }
        /// <summary>
        /// A settable callback, not an event, so assigning it replaces any earlier handler. Nothing
        /// in this model invokes it.
        /// </summary>
        public Action OnLeaveLastImage { get; set; }
        public double GridHeight { get; set; }
        public bool IsAnimationOn { get; set; }
    }
}
