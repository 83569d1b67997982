/*
 * Works out which rental titles in a cart can be offered as a higher format of the same title
 * (Blu-ray to UHD, or UHD to the UHD and Ultraviolet edition) and records the customer's answer to
 * each offer. GetDialogNeedsToBeShown decides whether to ask at all. AddMissingUpsellItems stores
 * new offers in the shared item list. SetUpsellOffer records an answer and, on accept, replaces
 * the cart line. Items stay in the list after an answer, which stops the same cart title from
 * being offered again.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.KioskProduct;
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class UpsellInfo : IUpsellInfo
    {
        /// <summary>
        /// When this is null, CreateUpsellItems returns an empty list, so no offer is ever built.
        /// </summary>
        private IRentalShoppingCart _rentalShoppingCart = null;
        private IList<IUpsellItem> _items = new List<IUpsellItem>();
        /// <summary>
        /// A title type with no entry reads as false, so the dialog is allowed until
        /// SetDoNotShowAgain stores true.
        /// </summary>
        private Dictionary<TitleType, bool> _doNotShowAgain = new Dictionary<TitleType, bool>();

        public UpsellInfo(IRentalShoppingCart rentalShoppingCart)
        {
            _rentalShoppingCart = rentalShoppingCart;
        }

        public bool GetDoNotShowAgain(TitleType titleType)
        {
            bool result = false;
            if (_doNotShowAgain.ContainsKey(titleType))
                result = _doNotShowAgain[titleType];

            return result;
        }

        public void SetDoNotShowAgain(TitleType titleType, bool value)
        {
            _doNotShowAgain[titleType] = value;
        }

        public IList<IUpsellItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so the candidate lookup runs only after the cheaper
        /// checks pass. The candidates it builds are counted and then discarded, not added to the
        /// item list.
        /// </summary>
        public bool GetDialogNeedsToBeShown(TitleType titleType)
        {
            var textToSpeech = ServiceLocator.Instance.GetService<ITextToSpeechService>();

            return ( (this.GetUpsellEnabled(titleType))
                && (!(this.GetDoNotShowAgain(titleType)))
                && (this.CheckForInCartOffer())
                && (((textToSpeech == null) || (!textToSpeech.TTSEnabled))) // Create upsell items only if TTS is not enabled (EN9276)
                && ((this.CreateUpsellItems(titleType, this.GetUpsellTitleType(titleType)).Count > 0)) );
        }

        /// <summary>
        /// Each call adds only offers for cart titles that no stored item covers yet, so calling it
        /// again does not duplicate offers.
        /// </summary>
        public void AddMissingUpsellItems(TitleType originalTitleType)
        {
            foreach (var upsellItem in this.CreateUpsellItems(originalTitleType, this.GetUpsellTitleType(originalTitleType)))
            {
                _items.Add(upsellItem);
            }
        }

        /// <summary>
        /// Only Blu-ray and UHD originals read a configuration switch; every other title type is
        /// never offered an upsell.
        /// </summary>
        private bool GetUpsellEnabled(TitleType titleType)
        {
            bool result = false;

            if (titleType == TitleType.BluRay)
            {
                result = Configuration.Configuration.Instance.BlurayUpsellEnabled;
            }
            else if (titleType == TitleType.Uhd)
            {
                result = Configuration.Configuration.Instance._4KUpsellEnabled;
            }

            return result;
        }

        /// <summary>
        /// For example, a Blu-ray original maps to Uhd and a Uhd original maps to
        /// UltraHD_V_And_Ultraviolet; any other type also maps to Uhd.
        /// </summary>
        private TitleType GetUpsellTitleType(TitleType originalTitleType)
        {
            TitleType result = TitleType.Uhd;

            if (originalTitleType == TitleType.Uhd)
            {
                result = TitleType.UltraHD_V_And_Ultraviolet;
            }

            return result;
        }

        /// <summary>
        /// Rejected items stay in the list, so their cart titles are still excluded the next time
        /// candidates are built.
        /// </summary>
        public void RejectUndecidedUpsellItems()
        {
            _items?.ForEach(x =>
            {
                if (x.OfferResponse == UpsellItemOfferResponse.Undecided)
                {
                    x.OfferResponse = UpsellItemOfferResponse.Reject;
                }
            });
        }

        /// <summary>
        /// Matches are gathered into a separate list before removal because removing from _items
        /// while it is being enumerated would break the enumeration. Once removed, those cart
        /// titles become eligible for a new offer.
        /// </summary>
        public void RemoveUndecidedUpsellItems()
        {
            List<IUpsellItem> itemsToRemove = new List<IUpsellItem>();
            _items?.Where(x => x.OfferResponse == UpsellItemOfferResponse.Undecided)
                .ForEach(x => itemsToRemove.Add(x));
            itemsToRemove.ForEach(x => _items.Remove(x));
        }

        /// <summary>
        /// Only the first item whose original product matches is updated. Any response is stored,
        /// but only Accept changes the cart: the original line is removed if it is still there, and
        /// a new line for the upsell product is added with quantity 1. The new line also gets
        /// personalization data read from its title product.
        /// </summary>
        public void SetUpsellOffer(long originalProductId, UpsellItemOfferResponse offerResponse)
        {
            IUpsellItem upsellItem = _items.FirstOrDefault(x => x.OriginalProductId == originalProductId);

            if (upsellItem != null)
            {
                upsellItem.OfferResponse = offerResponse;

                if (offerResponse == UpsellItemOfferResponse.Accept)
                {
                    IRentalShoppingCartService shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                    IRentalShoppingCartTitleItem rentalShoppingCartItem = _rentalShoppingCart.TitleItems.FirstOrDefault(x => x.ProductId == upsellItem.OriginalProductId);

                    if (rentalShoppingCartItem != null)
                    {
                        _rentalShoppingCart.RemoveItem(rentalShoppingCartItem, false);
                    }

                    IRentalShoppingCartTitleItem newRentalShoppingCartItem = shoppingCartService.CreateRentalShoppingCartItemFromProductId(upsellItem.UpsellProductId);
                    newRentalShoppingCartItem.Quantity = 1m;
                    newRentalShoppingCartItem.Action = RentalShoppingCartItemAction.Add;
                    newRentalShoppingCartItem.SourceType = this.GetUpsellItemSourceType(newRentalShoppingCartItem.TitleType);
                    newRentalShoppingCartItem.OfferCode = PersonalizationFunctions.GetLoyaltyOfferCode(newRentalShoppingCartItem.TitleProduct);
                    newRentalShoppingCartItem.TivoQueryId = PersonalizationFunctions.GetTivoQueryId(newRentalShoppingCartItem.TitleProduct);
                    newRentalShoppingCartItem.PersonalizationTitleTags = PersonalizationFunctions.GetPersonalizationTitleTags(newRentalShoppingCartItem.TitleProduct);
                    
                    _rentalShoppingCart.AddItem(newRentalShoppingCartItem);
                }
            }
        }

        public IUpsellItem GetUpsellItemByRentalShoppingCartItem(IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            IUpsellItem result = null;

            if (rentalShoppingCartItem != null)
            {
                foreach (var item in _items)
                {
                    if ((item.OriginalProductId == rentalShoppingCartItem.ProductId) && (item.OfferResponse != UpsellItemOfferResponse.Accept) ||
                        (item.UpsellProductId == rentalShoppingCartItem.ProductId) && (item.OfferResponse == UpsellItemOfferResponse.Accept))
                    {
                        result = item;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A Uhd upsell line (a Blu-ray original) gets UpsellChildBluRay. A
        /// UltraHD_V_And_Ultraviolet line gets UpsellChildUhd.
        /// </summary>
        private ItemSourceType GetUpsellItemSourceType(TitleType upsellTitleType)
        {
            return upsellTitleType == TitleType.UltraHD_V_And_Ultraviolet ? ItemSourceType.UpsellChildUhd : ItemSourceType.UpsellChildBluRay;
        }

        /// <summary>
        /// A cart line qualifies only under all of these conditions: it is being added, is not a
        /// free one-night rental, has the original title type, has no multi-night price, and is not
        /// already covered by a stored item. Its product must belong to a rollup group, id above
        /// zero. That group must hold a product of the target type that is available, in stock and
        /// not already in the cart.
        /// </summary>
        private List<UpsellItem> CreateUpsellItems(TitleType originalTitleType, TitleType upsellTitleType1)
        {
            var result = new List<UpsellItem>();

            if (_rentalShoppingCart != null)
            {
                IDataService dataService = ServiceLocator.Instance.GetService<IDataService>() as IDataService;
                var titleItems = _rentalShoppingCart.TitleItems.Where(x => 
                    (x.Action == RentalShoppingCartItemAction.Add) && 
                    (!(x?.IsBraritoPlusFreeOneNightRental ?? false)) && 
                    (x.TitleType == originalTitleType) && 
                    (!(x.PricingRecord?.IsMultiNightPrice ?? false)) && 
                    (!_items.Any(y => y.MatchesOrginalOrUpsellProductId(x.ProductId))));

                foreach (var titleItem in titleItems)
                {
                    IKioskProduct kioskProduct;
                    dataService.GetProduct(titleItem.ProductId, true, out kioskProduct);

                    if (kioskProduct != null)
                    {
                        ITitleProduct titleProduct = kioskProduct as ITitleProduct;

                        if ((titleProduct != null) && (titleProduct.TitleType == originalTitleType) && (titleProduct.TitleRollupProductGroupId > 0))
                        {
                            IKioskProduct kioskProductOut = null;

                            if (dataService != null)
                            {
                                dataService.GetTitleRollupProduct(titleProduct.TitleRollupProductGroupId, out kioskProductOut);
                            }

                            TitleRollupProduct titleRollupProduct = kioskProductOut as TitleRollupProduct;

                            if (titleRollupProduct != null)
                            {
                                // Only the first product of the target type in the rollup is
                                // considered.
                                var upsellTitleProduct = titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == upsellTitleType1);

                                if ((upsellTitleProduct != null) && (upsellTitleProduct.IsAvailable) && (upsellTitleProduct.InStock) && (!_rentalShoppingCart.HasTitleItem(upsellTitleProduct.ProductId)))
                                {
                                    // TypeId follows the target type: a Uhd target is recorded as
                                    // Blu-ray to UHD, and any other target as UHD to the UHD and
                                    // Ultraviolet edition.
                                    result.Add(new UpsellItem { OriginalProductId = titleItem.ProductId, UpsellProductId = upsellTitleProduct.ProductId, OfferResponse = UpsellItemOfferResponse.Undecided, ProductGroupId = titleProduct.TitleRollupProductGroupId, TypeId = upsellTitleType1 == TitleType.Uhd ? UpsellItemType.UpsellBluRayToUhd : UpsellItemType.UpsellUhdToUltraVAndUltraV });
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A null template or "Default-No-Offer" allows the upsell. Any other template allows it
        /// only when it exactly matches one of the three listed names, compared case-sensitively.
        /// For example, "ROGO GAME b" would block it.
        /// </summary>
        private bool CheckForInCartOffer()
        {
            bool inCartTemplateForOffer = (ApplicationState.Instance.InCartTemplateName != null) && (ApplicationState.Instance.InCartTemplateName != "Default-No-Offer");
            bool inCartTemplateValidForOffer = String.Equals(ApplicationState.Instance.InCartTemplateName, "ROGO GAME B", StringComparison.Ordinal)
                || String.Equals(ApplicationState.Instance.InCartTemplateName, "ROGO GAME FREE G", StringComparison.Ordinal)
                || String.Equals(ApplicationState.Instance.InCartTemplateName, "ROGO GAME FREE INCLUDE H", StringComparison.Ordinal);
                        
            if (inCartTemplateForOffer)
            {
                return inCartTemplateValidForOffer;
            }

            return true;
        }
    }

    /// <summary>
    /// Links one cart title to its upsell product and the customer's answer.
    /// </summary>
    public class UpsellItem : IUpsellItem
    {
        /// <summary>
        /// Used when building candidates, so a cart line that is either side of an existing offer
        /// is skipped.
        /// </summary>
        public bool MatchesOrginalOrUpsellProductId(long productId)
        {
            return (this.OriginalProductId == productId) || (this.UpsellProductId == productId);
        }

        public long OriginalProductId { get; set; }

        public long UpsellProductId { get; set; }

        public UpsellItemOfferResponse OfferResponse { get; set; }

        public long ProductGroupId { get; set; }

        public UpsellItemType TypeId { get; set; }
    }
}
