/*
 * Holds the models for the browse view's top menu, the format buttons laid over a title rollup,
 * and the accessible cart update view. Touches enter through Process methods. The top menu passes
 * them to events, and the cart update view passes them to single Action properties; with no
 * handler attached, either does nothing. Texts, visibilities and enabled flags are plain
 * properties that are filled in and then read by the view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Browse;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The menu across the top of the browse view: its menu buttons, the A-Z button and the
    /// filter buttons.
    /// </summary>
    public class TopMenuModel
    {
        /// <summary>
        /// A menu touch carries the pressed BrowseMenuButton, while the A-Z touch carries nothing.
        /// </summary>
        public event Action<BrowseMenuButton> OnBrowseMenuButtonClicked;
        public event Action OnAZButtonClicked;

        /// <summary>
        /// MenuButtons starts as an empty list, so it is not null by default, whereas
        /// CheckMarkButtonModels stays null until it is assigned.
        /// </summary>
        public List<BrowseMenuButton> MenuButtons { get; set; } = new List<BrowseMenuButton>();
        public List<CheckMarkButtonModel> CheckMarkButtonModels { get; set; }
        public Style MenuBackgroundStyle { get; set; }
        public string MenuBackgroundText { get; set; }
        public Style MenuTextStyle { get; set; }
        public Visibility BraritoPlusLogoVisiblity { get; set; }
        public string AZButtonText { get; set; }
        public Visibility AZButtonVisibility { get; set; }
        public Visibility AZButtonIconVisibility { get; set; }
        /// <summary>
        /// The A-Z entry and exit icons have separate visibilities, and nothing here keeps them
        /// opposite to each other.
        /// </summary>
        public Visibility AZButtonExitIconVisibility { get; set; }
        public string AZMenuText { get; set; }
        public string AZFiltersMessageText { get; set; }
        public Visibility AZMenuBackgroundVisibility { get; set; }
        public Thickness AZMenuBorderMargin { get; set; }

        public void ProcessOnBrowseMenuButtonClicked(BrowseMenuButton browseMenuButton)
        {
            OnBrowseMenuButtonClicked?.Invoke(browseMenuButton);
        }

        public void ProcessOnAZButtonClicked()
        {
            OnAZButtonClicked?.Invoke();
        }
    }

    /// <summary>
    /// The format buttons laid over a title rollup (DVD, Blu-ray, 4K UHD).
    /// </summary>
    public class TitleRollupOverlayModel
    {
        /// <summary>
        /// The rollup item this overlay was filled for.
        /// </summary>
        public IBrowseItemModel BrowseItemModel { get; set; }
        public Visibility Visibility { get; set; }
        public string DVDButtonText { get; set; }
        public string DVDButtonLine2Text { get; set; }
        public Visibility DVDButtonVisibility { get; set; }
        /// <summary>
        /// Each format has a text, a second line, a visibility and an enabled flag, all set
        /// independently, so a button can be visible yet disabled.
        /// </summary>
        public bool DVDButtonEnabled { get; set; }
        public string BlurayButtonText { get; set; }
        public string BlurayButtonLine2Text { get; set; }
        public Visibility BlurayButtonVisibility { get; set; }
        public bool BlurayButtonEnabled { get; set; }
        public string _4kUhdButtonText { get; set; }
        public string _4kUhdButtonLine2Text { get; set; }
        public Visibility _4kUhdButtonVisibility { get; set; }
        public bool _4kUhdButtonEnabled { get; set; }
        /// <summary>
        /// Both rows start at GridLength.Auto, which sizes them to their content until another
        /// height is assigned.
        /// </summary>
        public GridLength Grid4kUhdButtonGridRowHeight { get; set; } = GridLength.Auto;
        public GridLength Grid4kUhdButtonMarginGridRowHeight { get; set; } = GridLength.Auto;
    }

    /// <summary>
    /// The cart update view of the accessible mode: the cart lines, each removable, and the add
    /// movie and OK buttons.
    /// </summary>
    public class ShoppingCartUpdateADAViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public List<DisplayProductModel> DisplayProductModels { get; set; }
        public string OkButtonText { get; set; }
        public string AddMovieButtonText { get; set; }
        public Visibility AddMovieButtonVisibility { get; set; }
        public Action OnOkButtonPress { get; set; }
        public Action OnAddMovieButtonPress { get; set; }
        /// <summary>
        /// The second argument is passed to the handler unchanged; this class neither reads nor
        /// checks it.
        /// </summary>
        public Action<DisplayProductModel, object> OnCancelBrowseItemModel { get; set; }
        /// <summary>
        /// A delegate property despite its Process prefix: invoking it returns the speech control.
        /// </summary>
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }

        public void ProcessOkButtonPress()
        {
            OnOkButtonPress?.Invoke();
        }

        public void ProcessAddMovieButtonPress()
        {
            OnAddMovieButtonPress?.Invoke();
        }

        public void ProcessOnCancelBrowseItemModel(DisplayProductModel displayProductModel, object parameter)
        {
            OnCancelBrowseItemModel?.Invoke(displayProductModel, parameter);
        }
    }
}
