/*
 * Holds what the title details view binds to: a browse control model holding the title, plus back
 * text and visibility. Each button press comes in through a Process method and goes out as an
 * event carrying the browse item and the view's parameter. NewCartConfirmViewModel carries the
 * confirmation lines and pricing, with its buttons bound through commands rather than events.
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
    /// The title details view: a browse grid holding the title, and the actions of its rent, buy,
    /// more info, full details, Brarito+ and back buttons.
    /// </summary>
    public class TitleDetailModel
    {
        /// <summary>
        /// Besides the item and the parameter, this event carries the chosen TitleType and a flag.
        /// ProcessAddProduct always passes false for that flag.
        /// </summary>
        public event Action<IBrowseItemModel, object, TitleType, bool> RentProduct;
        public event Action<IBrowseItemModel, object> BuyButtonHit;
        public event Action<IBrowseItemModel> MoreInfoHit;
        public event Action<IBrowseItemModel> SeeFullDetails;
        public event Action GoBackHit;
        public event Action BraritoPlusInfo;
        public event Action DualInStockLearnMore;

        /// <summary>
        /// Null until it is assigned, unlike PricingModel in NewCartConfirmViewModel, which starts
        /// as a new instance.
        /// </summary>
        public BrowseControlModel BrowseProductControlModel { get; set; }
        public Visibility BackgroundImageVisibility { get; set; }
        public string BackText { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        /// <summary>
        /// Raises RentProduct with the given item, parameter and format, always with false as the
        /// last argument. With no subscriber nothing happens.
        /// </summary>
        public void ProcessAddProduct(IBrowseItemModel browseItemModel, object parameter, TitleType titleType)
        {
            RentProduct?.Invoke(browseItemModel, parameter, titleType, false);
        }

        /// <summary>
        /// Forwards the item and parameter unchanged. Neither is checked for null.
        /// </summary>
        public void ProcessBuyButtonHit(IBrowseItemModel browseItemModel, object parameter)
        {
            BuyButtonHit?.Invoke(browseItemModel, parameter);
        }

        public void ProcessMoreInfoHit(IBrowseItemModel browseItemModel)
        {
            MoreInfoHit?.Invoke(browseItemModel);
        }

        public void ProcessSeeFullDetails(IBrowseItemModel browseItemModel)
        {
            SeeFullDetails?.Invoke(browseItemModel);
        }

        public void ProcessGoBackHit()
        {
            GoBackHit?.Invoke();
        }

        public void ProcessBraritoPlusInfo()
        {
            BraritoPlusInfo?.Invoke();
        }

        public void ProcessDualInStockLearnMore()
        {
            DualInStockLearnMore?.Invoke();
        }
    }

    /// <summary>
    /// The confirmation of the cart before the swipe: its lines, the service fee, and the submit
    /// and cancel buttons.
    /// </summary>
    public class NewCartConfirmViewModel
    {
        /// <summary>
        /// Null until the owner assigns it. PricingModel starts as a new instance so it can be read
        /// at once.
        /// </summary>
        public List<DisplayCheckoutProductModel> DisplayProductModels { get; set; }
        public PricingModel PricingModel { get; set; } = new PricingModel();
        public string ServiceFeeText { get; set; }
        public Visibility ServiceFeeTextVisibility { get; set; }
        /// <summary>
        /// The submit and cancel presses go only through these commands. This model has no events
        /// or methods of its own.
        /// </summary>
        public DynamicRoutedCommand SubmitButtonCommand { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public Func<Brarito.KioskEngine.ComponentModel.TextToSpeech.ISpeechControl> ProcessGetSpeechControl { get; set; }
    }
}
