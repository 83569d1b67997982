/*
 * Holds the data the browse screen binds to. BrowseViewModel gathers the grid, mini cart, top
 * menu, filter bar, group selection, popup and tooltip models, along with the texts, styles and
 * visibilities of its own buttons. A touch enters through a Process method, which passes it to
 * whatever handler is attached and does nothing when none is. BrowseViewModel and the group
 * selection use single Action properties for this, while the filter bar and the popup use events.
 * None of these classes implements a change notice for its own properties, so a value changed
 * after the view has read it is not announced.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The browse view: the product grid, its menus and filters, the mini cart, the sign-in and
    /// perks buttons and the check-out button.
    /// </summary>
    public class BrowseViewModel
    {
        /// <summary>
        /// The grid and the mini cart use the same type, BrowseControlModel, held as two separate
        /// instances.
        /// </summary>
        public BrowseControlModel BrowseProductControlModel { get; set; }
        public BrowseControlModel MiniCartControlModel { get; set; }
        public TopMenuModel BrowseTopMenuModel { get; set; }
        public FilterBarModel BrowseFilterBarModel { get; set; }
        public DisplayGroupSelectionModel BrowseGroupSelection { get; set; }
        public BrowseMessagePopupModel BrowseMessagePopupModel { get; set; }
        public BrowseBraritoPlusTooltipModel BrowseBraritoPlusTooltipModel { get; set; }
        public bool IsADAAccessible { get; set; }
        public Visibility BackgroundImageVisibility { get; set; }
        public Visibility MiniCartVisibility { get; set; }
        /// <summary>
        /// The empty cart has two visibilities, one for the placeholder spaces and one for the
        /// add-an-item message, so each can be shown or hidden on its own.
        /// </summary>
        public Visibility EmptyCartSpacesVisibility { get; set; }
        public Visibility EmptyCartAddItemMessageVisibility { get; set; }
        public string AddToCartLabel1Text { get; set; }
        public string AddToCartLabel2Text { get; set; }
        public string AddToADACartLabelText { get; set; }
        public Visibility AddToADACartLabelVisibility { get; set; }
        public string BraritoPlusMiniCartMessageText { get; set; }
        public Visibility BraritoPlusMiniCartVisiblity { get; set; }
        public Visibility BraritoPlusEmptyCartSpaceVisiblity { get; set; }
        public string DontMissYourPerksText { get; set; }
        public string CheckOutButtonText { get; set; }
        /// <summary>
        /// The count is a string apart from the button text, so it can be updated on its own; any
        /// number formatting happens where it is filled.
        /// </summary>
        public string CheckOutButtonCountText { get; set; }
        public Style CheckOutButtonStyle { get; set; }
        public Visibility CheckOutButtonVisibility { get; set; }
        public string ContinueButtonText { get; set; }
        public Visibility ContinueButtonVisibility { get; set; }
        /// <summary>
        /// Continue, back to all movies and the Brarito+ movies button run DynamicRoutedCommand
        /// objects, whereas check-out, sign-in, sign-out, perks and the family toggle go through
        /// the Action properties and Process methods below.
        /// </summary>
        public DynamicRoutedCommand ContinueCommand { get; set; }
        public string SwitchProductFamilyButton1Text { get; set; }
        public Visibility SwitchProductFamilyButton1Visibility { get; set; }
        public string SignInButtonText { get; set; }
        public string SignUpButtonText { get; set; }
        public string SignInUpButtonSeparator { get; set; }
        public Visibility SignInButtonVisibility { get; set; }
        public string SignOutButtonText { get; set; }
        public Visibility SignOutButtonVisibility { get; set; }
        public Visibility ADABraritoPlusSignOutGridVisibility { get; set; }
        public string MyPerksButtonText { get; set; }
        public Visibility MyPerksButtonVisibility { get; set; }
        public Visibility MyPerksBraritoPlusButtonVisibility { get; set; }
        public string BackToAllMoviesButtonText { get; set; }
        public Visibility BackToAllMoviesButtonVisibility { get; set; }
        public DynamicRoutedCommand BackToAllMoviesCommand { get; set; }
        public string ViewBraritoPlusMoviesButtonText { get; set; }
        public Visibility ViewBraritoPlusMoviesButtonVisibility { get; set; }
        public DynamicRoutedCommand ViewBraritoPlusMoviesCommand { get; set; }
        /// <summary>
        /// Each handler is one settable delegate, so assigning a new one replaces the old one.
        /// FilterBarModel's events can instead take several subscribers.
        /// </summary>
        public Action OnCheckOutButtonClicked { get; set; }
        public Action OnSignInButtonClicked { get; set; }
        public Action OnSignOutButtonClicked { get; set; }
        public Action OnMyPerksButtonClicked { get; set; }
        public Action OnToggleTitleFamilyButton1Clicked { get; set; }
        /// <summary>
        /// Invoked when speech is needed; this class keeps no speech control of its own.
        /// </summary>
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        /// <summary>
        /// The view calls these on a touch. The ?. makes each one do nothing while its Action is
        /// unset.
        /// </summary>
        public void ProcessOnCheckOutButtonClicked() => OnCheckOutButtonClicked?.Invoke();
        public void ProcessOnSignInButtonClicked() => OnSignInButtonClicked?.Invoke();
        public void ProcessOnSignOutButtonClicked() => OnSignOutButtonClicked?.Invoke();
        public void ProcessOnMyPerksButtonClicked() => OnMyPerksButtonClicked?.Invoke();
        public void ProcessOnToggleTitleFamilyButton1Clicked() => OnToggleTitleFamilyButton1Clicked?.Invoke();
    }

    /// <summary>
    /// The filter bar under the browse grid: the filters, the format and price range buttons, and
    /// the back, home and start over buttons.
    /// </summary>
    public class FilterBarModel
    {
        /// <summary>
        /// Unlike the Action properties of BrowseViewModel, these events can have several
        /// subscribers and can only be raised from inside this class, which the Process methods
        /// below do.
        /// </summary>
        public event Action<BrowseFilter> OnBrowseFilterButtonClicked;
        public event Action OnFormatFilterButtonClicked;
        public event Action OnPriceRangeFilterButtonClicked;
        public event Action OnBackButtonClicked;
        public event Action OnHomeButtonClicked;
        public event Action OnStartOverButtonClicked;

        /// <summary>
        /// Null until assigned. A List raises no change notices, so filters added after the view
        /// has read the list are not announced.
        /// </summary>
        public List<BrowseFilter> Filters { get; set; }
        public Thickness FilterMargin { get; set; }
        /// <summary>
        /// Both styles are kept here, and this class does not choose between them for any button.
        /// </summary>
        public Style FilterButtonSelectedStyle { get; set; }
        public Style FilterButtonUnselectedStyle { get; set; }
        public Visibility FilterBarTextVisibility { get; set; }
        /// <summary>
        /// Holds one button text per format. It is null until assigned.
        /// </summary>
        public Dictionary<TitleType, string> FormatFilterButtonStrings { get; set; }
        public Visibility FormatFilterButtonVisibility { get; set; }
        public TitleType SelectedFormat { get; set; }
        public string PriceRangeButtonDefaultText { get; set; }
        public Visibility PriceRangeFilterButtonVisibility { get; set; }
        public BrowsePriceRangeParameter SelectedPriceRange { get; set; }
        public CheckMarkButtonModel BottomBraritoPlusMoviesButtonModel { get; set; }
        public string BackButtonText { get; set; }
        public Visibility BackButtonVisibility { get; set; }
        public string HomeButtonText { get; set; }
        public Visibility HomeButtonVisibility { get; set; }
        public string StartOverButtonText { get; set; }
        public Visibility StartOverButtonVisibility { get; set; }

        /// <summary>
        /// Passes the touched filter on unchanged; nothing here marks it as selected.
        /// </summary>
        public void ProcessOnBrowseFilterButtonClicked(BrowseFilter browseFilter) => OnBrowseFilterButtonClicked?.Invoke(browseFilter);
        public void ProcessOnFormatFilterButtonClicked() => OnFormatFilterButtonClicked?.Invoke();
        public void ProcessOnPriceRangeFilterButtonClicked() => OnPriceRangeFilterButtonClicked?.Invoke();
        public void ProcessOnBackButtonClicked() => OnBackButtonClicked?.Invoke();
        public void ProcessOnHomeButtonClicked() => OnHomeButtonClicked?.Invoke();
        public void ProcessOnStartOverButtonClicked() => OnStartOverButtonClicked?.Invoke();
    }

    /// <summary>
    /// The letter groups of the A-Z browse; a touched group goes to the controller.
    /// </summary>
    public class DisplayGroupSelectionModel
    {
        /// <summary>
        /// The list holds the item objects themselves, so setting IsSelected on one of them updates
        /// that entry's background through the item's own change notice.
        /// </summary>
        public List<DisplayGroupSelectionItemModel> GroupSelectionItems { get; set; }
        public Visibility BrowseGroupSelectionVisibility { get; set; }
        public Thickness BrowseGroupSelectionMargin { get; set; }
        public Action<DisplayGroupSelectionItemModel> OnGroupSelectionItemClicked { get; set; }

        /// <summary>
        /// Passes the touched item itself, so the handler can read its Name or set its IsSelected
        /// directly.
        /// </summary>
        public void ProcessOnGroupSelectionItemClicked(DisplayGroupSelectionItemModel item) => OnGroupSelectionItemClicked?.Invoke(item);
    }

    /// <summary>
    /// The heading of one letter group in the A-Z browse grid.
    /// </summary>
    public class DisplayGroupModel : BrowseItemModel
    {
        /// <summary>
        /// Unlike DisplayGroupSelectionItemModel, this heading derives no style from IsSelected.
        /// The choice between the two title styles is not made in this class.
        /// </summary>
        public bool IsSelected { get; set; }
        public Style SelectedTitleStyle { get; set; }
        public Style UnselectedTitleStyle { get; set; }
        public Style SeparatorLineStyle { get; set; }
    }

    /// <summary>
    /// The message popup over the browse grid, with its info and close buttons.
    /// </summary>
    public class BrowseMessagePopupModel
    {
        /// <summary>
        /// The popup's texts and visibility are plain properties, so showing or hiding it after
        /// binding is not announced by this class.
        /// </summary>
        public event Action OnBrowseMessagePopupInfoClicked;
        public event Action OnBrowseMessagePopupCloseClicked;

        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string InfoButtonText { get; set; }
        public Visibility BrowseMessagePopupUserControlVisibility { get; set; }

        public void ProcessOnBrowseMessagePopupInfoClicked() => OnBrowseMessagePopupInfoClicked?.Invoke();
        public void ProcessOnBrowseMessagePopupCloseClicked() => OnBrowseMessagePopupCloseClicked?.Invoke();
    }
}
