/*
 * Keeps an in-memory map of rental shopping carts keyed by Guid behind one lock, and exposes it as
 * a single instance that Initialize registers with the service locator. Most public methods take
 * an id and look the cart up through GetRentalShoppingCart, then change its title items: adding or
 * dropping the extra discs of multi-disc products, dropping items that did not come from a
 * reservation, removing items by product id, and filling in barcodes from the data service. Promo
 * offers come from session state, and a config flag decides how a multi-night offer is priced:
 * either the full multi-night price plus a promotion item for the discount, or the discount folded
 * into the item price. Removing an offer reads the same flag again and undoes that path. Only map
 * lookups, inserts and removals run under the lock; changes to a cart's items run on the cart
 * object outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Sql;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Promotion;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.ShoppingCart
{
    /// <summary>
    /// The private constructor leaves Instance as the only way to get an object of this class.
    /// </summary>
    public class RentalShoppingCartService : IRentalShoppingCartService
    {
        /// <summary>
        /// Guards only _rentalShoppingCarts; edits to the items inside a cart are not made under
        /// this lock.
        /// </summary>
        private readonly object m_syncObject = new object();
        /// <summary>
        /// Cart ids here are the ids of shopping sessions, since CurrentRentalShoppingCart looks
        /// carts up by the current session's Id.
        /// </summary>
        private readonly IDictionary<Guid, IRentalShoppingCart> _rentalShoppingCarts = new Dictionary<Guid, IRentalShoppingCart>();

        public static RentalShoppingCartService Instance => Singleton<RentalShoppingCartService>.Instance;

        public event RentalShoppingCartAdded OnRentalShoppingCartAdded;

        private RentalShoppingCartService()
        {
        }

        /// <summary>
        /// Must run before any code resolves IRentalShoppingCartService through ServiceLocator, or
        /// that lookup will not find this instance.
        /// </summary>
        public void Initialize()
        {
            ServiceLocator.Instance.AddService(typeof(IRentalShoppingCartService), Instance);
        }

        /// <summary>
        /// Returns null and writes a log line when the id is unknown, so every caller in this class
        /// checks for null before using the result.
        /// </summary>
        public IRentalShoppingCart GetRentalShoppingCart(Guid id)
        {
            IRentalShoppingCart rentalShoppingCart = null;

            lock (m_syncObject)
            {
                if (_rentalShoppingCarts.ContainsKey(id))
                    rentalShoppingCart = _rentalShoppingCarts[id];
                else
                    LogHelper.Instance.Log(@"Rental Shopping Cart with id: '{0}' was not found.", id);
            }

            return rentalShoppingCart;
        }

        /// <summary>
        /// Returns the cart already stored under id if there is one; otherwise it builds a cart
        /// with the store's service fee and fee tax rate. With ServiceFeeEnabled off both values
        /// are 0, and with it on but no store found the ?? fallback also gives 0; e.g. enabled with
        /// a store fee of 1.50 gives the cart 1.50.
        /// </summary>
        public IRentalShoppingCart CreateNew(Guid id)
        {
            IRentalShoppingCart rentalShoppingCart = null;
            // The store is read before taking the lock; if no IDataService is registered, store is
            // null and the fees fall back to 0.
            var store = (ServiceLocator.Instance.GetService(typeof(IDataService)) as IDataService)?.GetStore();
            lock (m_syncObject)
            {
                // An existing cart is handed back as it is, and its fees are not read again from
                // the store.
                if (!_rentalShoppingCarts.TryGetValue(id, out rentalShoppingCart))
                {
                    rentalShoppingCart = new RentalShoppingCart(id,
                        Configuration.Configuration.Instance.ServiceFeeEnabled ? store?.ServiceFee ?? 0 : 0,
                        Configuration.Configuration.Instance.ServiceFeeEnabled ? store?.ServiceFeeTaxRate ?? 0 : 0);
                    
                    _rentalShoppingCarts[id] = rentalShoppingCart;
                    LogHelper.Instance.Log(@"Creating Rental Shopping Cart with id: {0}", id);
                }
            }

            // Runs after the lock is released, and runs for an existing cart as well, because
            // rentalShoppingCart is non-null on both branches.
            if (rentalShoppingCart != null && OnRentalShoppingCartAdded != null)
            {
                OnRentalShoppingCartAdded(rentalShoppingCart);
            }

            return rentalShoppingCart;
        }

        /// <summary>
        /// Returns true only when the id was present and its entry was removed; an unknown id gives
        /// false and no log line.
        /// </summary>
        public bool RemoveRentalShoppingCart(Guid id)
        {
            var removed = false;
            lock (m_syncObject)
            {
                IRentalShoppingCart oldCart = null;
                if (_rentalShoppingCarts.TryGetValue(id, out oldCart))
                {
                    removed = _rentalShoppingCarts.Remove(id);
                    LogHelper.Instance.Log(@"Removing Rental Shopping Cart with id: {0}", id);
                }
            }

            return removed;
        }

        /// <summary>
        /// For each item whose product resolves to an MDVProduct, adds every disc numbered above 1
        /// as an operator-added rent item of quantity 1 with its personalization data. For example,
        /// a three-disc set with disc 1 in the cart gains discs 2 and 3, and a second call adds
        /// nothing because HasTitleItem then finds both.
        /// </summary>
        public void AddMultiDiscDiscsToRentalShoppingCart(Guid shoppingCartSessionId)
        {
            var rentalShoppingCart = GetRentalShoppingCart(shoppingCartSessionId);
            if (rentalShoppingCart != null)
            {
                IDataService dataService = ServiceLocator.Instance.GetService(typeof(IDataService)) as IDataService;
                // The loop runs over a copy of the items. New discs are added by product id, and a disc
                // is only added when HasTitleItem finds none for its id.
                foreach (IRentalShoppingCartTitleItem titleItem in rentalShoppingCart.TitleItems.ToList())
                {
                    IKioskProduct returnProduct;
                    dataService.GetProduct(titleItem.ProductId, false, out returnProduct);
                    if (returnProduct != null)
                    {
                        if (returnProduct is MDVProduct mdvProduct)
                        {
                            foreach (ITitleProduct eachTitleProduct in mdvProduct.TitleProducts)
                            {
                                if (eachTitleProduct.DiscNumber > 1 && !rentalShoppingCart.HasTitleItem(eachTitleProduct.ProductId))
                                {
                                    //Only disc 2+ are being added to the cart.  The parent product disc is added naturally
                                    var newLineItem = CreateRentalShoppingCartItemFromTitleProduct(eachTitleProduct);
                                    newLineItem.SourceType = ItemSourceType.OperatorAdded;
                                    newLineItem.Action = RentalShoppingCartItemAction.Rent;
                                    newLineItem.Quantity = 1;
                                    newLineItem.OfferCode = PersonalizationFunctions.GetLoyaltyOfferCode(eachTitleProduct);
                                    newLineItem.TivoQueryId = PersonalizationFunctions.GetTivoQueryId(eachTitleProduct);
                                    newLineItem.PersonalizationTitleTags = PersonalizationFunctions.GetPersonalizationTitleTags(eachTitleProduct);
                                    rentalShoppingCart.AddItem(newLineItem);
                                    LogHelper.Instance.Log("MDV - adding product id {0}", eachTitleProduct.ProductId);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in RentalShoppingCartService.AddMultiDiscDiscsToCurrentRentalShoppingCart.  Unable to find rental shopping cart with id: {0}", shoppingCartSessionId);
            }
        }

        /// <summary>
        /// Marks every item whose product resolves to a TitleProduct with a disc number above 1,
        /// whatever its SourceType, then removes the marked items in a second loop so TitleItems is
        /// not changed while it is being enumerated.
        /// </summary>
        public void RemoveMultiDiscDiscsFromRentalShoppingCart(Guid shoppingCartSessionId)
        {
            var rentalShoppingCart = GetRentalShoppingCart(shoppingCartSessionId);
            if (rentalShoppingCart != null)
            {
                IDataService dataService = ServiceLocator.Instance.GetService(typeof(IDataService)) as IDataService;
                List<IRentalShoppingCartTitleItem> multiDiscTitleItemsToRemove = new List<IRentalShoppingCartTitleItem>();
                foreach (IRentalShoppingCartTitleItem titleItem in rentalShoppingCart.TitleItems)
                {
                    IKioskProduct returnProduct;
                    dataService.GetProduct(titleItem.ProductId, true, out returnProduct);
                    if (returnProduct != null)
                    {
                        if (returnProduct is TitleProduct titleProduct)
                        {
                            // When DiscNumber is null the item is skipped and stays in the cart.
                            if (titleProduct.DiscNumber != null && titleProduct.DiscNumber > 1)
                            {
                                multiDiscTitleItemsToRemove.Add(titleItem);
                            }
                        }
                    }
                }
                foreach (IRentalShoppingCartTitleItem itemToRemove in multiDiscTitleItemsToRemove)
                {
                    LogHelper.Instance.Log("MDV - removing product id {0}", itemToRemove.ProductId);
                    // Passes userRemoved as false and, unlike RemoveItemFromRentalShoppingCart,
                    // does not call ValidateAndUpdatePromoCode.
                    rentalShoppingCart.RemoveItem(itemToRemove, false);
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in RentalShoppingCartService.RemoveMultiDiscDiscsFromRentalShoppingCart.  Unable to find rental shopping cart with id: {0}", shoppingCartSessionId);
            }
        }
        
        /// <summary>
        /// Keeps only items whose SourceType is Reservation; operator-added discs and items the
        /// customer added are all removed. It uses the same collect-then-remove pattern as the
        /// multi-disc removal.
        /// </summary>
        public void RemoveNonReservedProductsFromRentalShoppingCart(Guid shoppingCartSessionId)
        {
            var rentalShoppingCart = GetRentalShoppingCart(shoppingCartSessionId);
            if (rentalShoppingCart != null)
            {
                List<IRentalShoppingCartTitleItem> titleItemsToRemove = new List<IRentalShoppingCartTitleItem>();
                foreach (IRentalShoppingCartTitleItem titleItem in rentalShoppingCart.TitleItems)
                {
                    if (titleItem.SourceType != ItemSourceType.Reservation)
                    {
                        titleItemsToRemove.Add(titleItem);
                    }
                }
                foreach (IRentalShoppingCartTitleItem itemToRemove in titleItemsToRemove)
                {
                    LogHelper.Instance.Log("removing non-reserved product id {0}", itemToRemove.ProductId);
                    rentalShoppingCart.RemoveItem(itemToRemove, false);
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in RentalShoppingCartService.RemoveNonReservedProductsFromRentalShoppingCart.  Unable to find rental shopping cart with id: {0}", shoppingCartSessionId);
            }
        }

        /// <summary>
        /// Acts only when an offer was accepted and selected; a MyProfile offer is skipped unless
        /// force is true. The steps run in a fixed order: the offer's product is removed with
        /// userRemoved true, so the promo code is checked again; discounts are stripped while
        /// SelectedOffer and the promotion still exist, because both are read there; then the
        /// promotion is cleared and the offer state is reset.
        /// </summary>
        public void RemovePromoOfferFromCart(Guid shoppingSessionId, bool force = false)
        {
            // The offer state comes from the session singleton, so shoppingSessionId only chooses
            // which cart is changed.
            var offerState = Session.Session.Instance.PromoOfferState;
            if (offerState != null && offerState.WasOfferAccepted && offerState.SelectedOffer != null &&
                (force || offerState.SelectedOffer.CustomerSegmentType != CustomerSegmentType.MyProfile))
            {
                //Second condition is because if it's a myprofile offer, we already removed the mnp discount but not the promotion item
                if (offerState.SelectedProduct != null)
                {
                    RemoveItemFromRentalShoppingCartByProductId(shoppingSessionId,
                        offerState.SelectedProduct.ProductId, true);
                }

                var promoService = ServiceLocator.Instance.GetService<IPromotionService>();
                RemoveOfferDiscountsFromCart(shoppingSessionId, offerState);
                promoService.ClearPromotion();
                offerState.SelectedOffer = null;
                offerState.SelectedProduct = null;
                offerState.WasOfferAccepted = false;
            }
        }

        /// <summary>
        /// For a MultiNightNight offer, every title item in the cart is reset to one night, not
        /// only the items named in the offer; any other discount type leaves the items unchanged.
        /// SelectedOffer must be non-null, which the caller checks before calling.
        /// </summary>
        private void RemoveOfferDiscountsFromCart(Guid shoppingSessionId, IPromoOfferState offerState)
        {
            var rentalShoppingCart = GetRentalShoppingCart(shoppingSessionId);
            if (rentalShoppingCart != null)
            {
                foreach (var rentalShoppingCartTitleItem in rentalShoppingCart.TitleItems)
                {
                    if (offerState.SelectedOffer.DiscountType == OfferDiscountType.MultiNightNight)
                    {
                        RemoveMultiNightOfferFromItem(rentalShoppingCartTitleItem);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null and logs when the product is missing or is not an ITitleProduct; otherwise
        /// the item is built by CreateRentalShoppingCartItemFromTitleProduct.
        /// </summary>
        public IRentalShoppingCartTitleItem CreateRentalShoppingCartItemFromProductId(long productId)
        {
            IRentalShoppingCartTitleItem newLineItem = null;
            IDataService dataService = ServiceLocator.Instance.GetService(typeof(IDataService)) as IDataService;
            dataService.GetProduct(productId, true, out var product);

            if (product != null)
            {
                if (product is ITitleProduct titleProduct)
                {
                    newLineItem = CreateRentalShoppingCartItemFromTitleProduct(titleProduct);
                }
                else
                {
                    LogHelper.Instance.Log("Error in RentalShoppingCartService.CreateRentalShoppingCartItemFromProductId. Product with id {0} is not a title product", productId);
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in RentalShoppingCartService.CreateRentalShoppingCartItemFromProductId. Unable to find product with id {0}", productId);
            }

            return newLineItem;
        }

        /// <summary>
        /// A null product gives a null item. Each genre value is cast to Genres, and a value whose
        /// cast throws is logged and skipped while the remaining genres are still added.
        /// </summary>
        public IRentalShoppingCartTitleItem CreateRentalShoppingCartItemFromTitleProduct(ITitleProduct titleProduct)
        {
            RentalShoppingCartTitleItem newLineItem = null;
            if (titleProduct != null)
            {
                newLineItem = new RentalShoppingCartTitleItem(titleProduct);
                if (titleProduct != null)
                {
                    titleProduct.Genres.ForEach(x =>
                    {
                        try
                        {
                            newLineItem.Genres.Add((Genres)x);
                        }
                        catch
                        {
                            LogHelper.Instance.Log("Error in RentalShoppingCartService.CreateRentalShoppingCartItemFromTitleProduct. Unable to cast value {0} as a Genre", x);
                        }
                    });
                }
            }
            return newLineItem;
        }

        /// <summary>
        /// A null product gives a null item; otherwise the product is wrapped in a new subscription
        /// item.
        /// </summary>
        public IRentalShoppingCartSubscriptionItem CreateRentalShoppingCartItemFromSubscriptionProduct(ISubscriptionProduct subscriptionProduct)
        {
            IRentalShoppingCartSubscriptionItem newLineItem = null;
            if (subscriptionProduct != null)
            {
                newLineItem = new RentalShoppingCartSubscriptionItem(subscriptionProduct);
            }
            return newLineItem;
        }

        /// <summary>
        /// Is false when there is no current session or no cart for it.
        /// </summary>
        public bool CurrentRentalShoppingCartIsFull => CurrentRentalShoppingCart?.IsFull ?? false;

        /// <summary>
        /// Removes only the first item with a matching product id, so a second item for the same
        /// product stays in the cart. Logs when the cart or the item is not found.
        /// </summary>
        public void RemoveItemFromRentalShoppingCartByProductId(Guid shoppingCartSessionId, long productId, bool userRemoved)
        {
            IRentalShoppingCart rentalShoppingCart = GetRentalShoppingCart(shoppingCartSessionId);
            if (rentalShoppingCart != null)
            {
                IRentalShoppingCartTitleItem rentalShoppingCartTitleItem = rentalShoppingCart.TitleItems.FirstOrDefault(x => x.ProductId == productId);
                if (rentalShoppingCartTitleItem != null)
                {
                    RemoveItemFromRentalShoppingCart(rentalShoppingCart, rentalShoppingCartTitleItem, userRemoved);
                }
                else
                {
                    LogHelper.Instance.Log("Error in RentalShoppingCartService.RemoveItemFromRentalShoppingCartByProductId.  Unable to find rental shopping cart item with product id {0}", productId);
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in RentalShoppingCartService.RemoveItemFromRentalShoppingCartByProductId.  Unable to find rental shopping cart with id: {0}", shoppingCartSessionId);
            }
        }

        /// <summary>
        /// After the removal the cart's promo code is checked against the smaller set of items.
        /// Nothing happens if either argument is null.
        /// </summary>
        private void RemoveItemFromRentalShoppingCart(IRentalShoppingCart rentalShoppingCart, IBaseRentalShoppingCartItem rentalShoppingCartItem, bool userRemoved)
        {
            if (rentalShoppingCart != null && rentalShoppingCartItem != null)
            {
                rentalShoppingCart.RemoveItem(rentalShoppingCartItem, userRemoved);
                rentalShoppingCart.ValidateAndUpdatePromoCode();
            }
        }

        /// <summary>
        /// The cart goes to the analytics service only if one is registered; otherwise the method
        /// only writes its log line.
        /// </summary>
        public void SendRentalShoppingCartToAnalytics(IRentalShoppingCart rentalShoppingCart)
        {
            LogHelper.Instance.Log("Gather Up Cart Data for Analytics");
            if (rentalShoppingCart.PickupRecommendationsShown == false)
            {
                var subTotal = rentalShoppingCart.Totals.SubTotal;
                var tax = rentalShoppingCart.Totals.TaxAmount;
                var grandTotal = rentalShoppingCart.Totals.GrandTotal;
            }
            ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddShoppingCart(rentalShoppingCart);
        }

        /// <summary>
        /// Resolves the cart whose id equals the current shopping session's Id. Returns null when
        /// the session service is missing, there is no current session, or no cart is stored for
        /// it.
        /// </summary>
        public IRentalShoppingCart CurrentRentalShoppingCart
        {
            get
            {
                IRentalShoppingCart returnValue = null;
                IShoppingSession currentShoppingSession = GetCurrentShoppingSession();

                if (currentShoppingSession != null)
                {
                    returnValue = GetRentalShoppingCart(currentShoppingSession.Id);
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Sends one search request per title item, made from its product id, current barcode and
        /// action, to the data service in a single batch. Gives back an empty list when the cart is
        /// null or the data service is missing or returns null.
        /// </summary>
        public List<string> AssignBarcodesToVend(IRentalShoppingCart rentalShoppingCart)
        {
            LogHelper.Instance.Log("RentalShoppingCartService.AssignBarcodesToVend");
            List<string> allBarcodesAssigned = new List<string>();

            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
            List<ISearchBarcodeForProduct> searchItems = new List<ISearchBarcodeForProduct>();
            if (rentalShoppingCart != null)
            {
                foreach (IRentalShoppingCartTitleItem eachTitleItem in rentalShoppingCart.TitleItems)
                {
                    searchItems.Add(new SearchBarcodeForProduct() { ProductId = eachTitleItem.ProductId, Barcode = eachTitleItem.Barcode, Action = eachTitleItem.Action });
                }

                var assignResults = dataService?.GetBarcodesForProducts(searchItems);
                if (assignResults != null)
                {
                    // A result with BarcodeAssigned goes to the first cart item whose product id
                    // and action both match it. The returned list collects every non-empty barcode
                    // in the results, including those where BarcodeAssigned is false.
                    foreach (IBarcodeForProductResult eachBarcodeForProductResult in assignResults)
                    {
                        if (eachBarcodeForProductResult.BarcodeAssigned)
                        {
                            IRentalShoppingCartTitleItem titleItemFound = rentalShoppingCart.TitleItems.FirstOrDefault(x => x.ProductId == eachBarcodeForProductResult.ProductId && x.Action == eachBarcodeForProductResult.Action);
                            if (titleItemFound != null)
                            {
                                titleItemFound.Barcode = eachBarcodeForProductResult.Barcode;
                                LogHelper.Instance.Log($@"Assigning barcode {eachBarcodeForProductResult.Barcode} to rental shopping cart item with product {eachBarcodeForProductResult.ProductId} and action {eachBarcodeForProductResult.Action}");
                                if (eachBarcodeForProductResult.Status != null)
                                {
                                    // The result's status value is cast directly to LineItemStatus
                                    // and replaces the item's status; a null status leaves the
                                    // status as it was.
                                    titleItemFound.Status = (LineItemStatus)eachBarcodeForProductResult.Status;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(eachBarcodeForProductResult.Barcode))
                        {
                            allBarcodesAssigned.Add(eachBarcodeForProductResult.Barcode);
                        }
                    }
                }
            }
            return allBarcodesAssigned;
        }

        /// <summary>
        /// Returns null when no shopping session service is registered.
        /// </summary>
        private IShoppingSession GetCurrentShoppingSession()
        {
            return ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetCurrentSession();
        }
        
        /// <summary>
        /// The UseDiscountsForPmnpOffers flag picks the pricing path; both paths look up the offer
        /// product whose product id matches the item.
        /// </summary>
        public void AddMultiNightOfferToItem(IRentalShoppingCartTitleItem rentalShoppingCartItem, CustomerOffer selectedOffer)
        {
            if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.UseDiscountsForPmnpOffers)
            {
                LogHelper.Instance.Log("The UseDiscountsForPmnpOffers config setting is true, creating a discount for the item");
                AddMultiNightDiscountPromo(rentalShoppingCartItem, selectedOffer);
                return;
            }
            LogHelper.Instance.Log("The UseDiscountsForPmnpOffers config setting is false, setting the mnp price for the item");
            SetMultiNightPriceForOffer(rentalShoppingCartItem, selectedOffer);
        }

        /// <summary>
        /// Needs a current promotion and otherwise logs an error and returns. It acts only when the
        /// offer product has nights and a discounted price and the promotion has no item for that
        /// product yet, so a repeated call does not add the discount twice.
        /// </summary>
        private void AddMultiNightDiscountPromo(IRentalShoppingCartTitleItem rentalShoppingCartItem, CustomerOffer selectedOffer)
        {
            var promotionService = ServiceLocator.Instance.GetService<IPromotionService>();
            var currentPromotion = promotionService.GetPromotion();
            if (currentPromotion == null)
            {
                LogHelper.Instance.LogError("", "Unable to add Multi Night Offer to item when no Promotion has been assigned.");
                return;
            }
            OfferProduct offerProd = selectedOffer.OfferProducts.FirstOrDefault(o => o.ProductId == rentalShoppingCartItem.ProductId);
            if (offerProd is { NumberOfNights: not null })
            {
                if (offerProd.DiscountedPrice.HasValue && !currentPromotion.PromotionItems.Any(d => d.RentalShoppingCartItem.ProductId == offerProd.ProductId))
                {
                    // The item is priced at the full rate and the saving is kept on the promotion.
                    // With a default of 2.00, ExtraNight 2.00, 3 nights and a discounted price of
                    // 1.00, the price is 2.00 + 2.00 × 2 = 6.00 and the promotion amount is (2.00
                    // − 1.00) × 2 = 2.00.
                    rentalShoppingCartItem.PricingRecord.InitialDays = (int?)offerProd.NumberOfNights;
                    var initialNightPrice = rentalShoppingCartItem.PricingRecord.DefaultInitialNightPrice.Value +
                                            (rentalShoppingCartItem.PricingRecord.ExtraNight * (offerProd.NumberOfNights.Value - 1));
                    rentalShoppingCartItem.PricingRecord.InitialNight = initialNightPrice;
                    rentalShoppingCartItem.Price = initialNightPrice;
                    currentPromotion.PromotionItems.Add(new PromotionItem
                    {
                        RentalShoppingCartItem = rentalShoppingCartItem,
                        PromotionAmount = (rentalShoppingCartItem.PricingRecord.ExtraNight - offerProd.DiscountedPrice.Value) * (offerProd.NumberOfNights.Value - 1)
                    });
                    // The promotion price is rebuilt as the sum of all its items, not raised by
                    // the new amount alone.
                    currentPromotion.Price = currentPromotion.PromotionItems.Sum(x => x.PromotionAmount);
                }
            }
        }

        /// <summary>
        /// Puts the discount into the item price instead of a promotion, and only when the item is
        /// still at one initial day. With the same numbers the price is 2.00 + 1.00 × 2 = 4.00, the
        /// same net amount as 6.00 less the 2.00 promotion on the other path.
        /// </summary>
        private void SetMultiNightPriceForOffer(IRentalShoppingCartTitleItem rentalShoppingCartItem,
            CustomerOffer selectedOffer)
        {
            var offerProduct = selectedOffer?.OfferProducts?.FirstOrDefault(o => o.ProductId == rentalShoppingCartItem.ProductId);
            if (offerProduct is { NumberOfNights: not null } && offerProduct.DiscountedPrice != null && rentalShoppingCartItem?.PricingRecord?.InitialDays == 1)
            {
                rentalShoppingCartItem.PricingRecord.InitialDays = (int?)offerProduct.NumberOfNights;
                var initialNightPrice = rentalShoppingCartItem.PricingRecord.DefaultInitialNightPrice.Value +
                                        (offerProduct.DiscountedPrice.Value * (offerProduct.NumberOfNights.Value - 1) );
                                        
                rentalShoppingCartItem.PricingRecord.InitialNight = initialNightPrice;
                rentalShoppingCartItem.Price = initialNightPrice;
            }
        }

        /// <summary>
        /// The flag is read again here, so removal follows the path the flag chooses now.
        /// </summary>
        public void RemoveMultiNightOfferFromItem(IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.UseDiscountsForPmnpOffers)
            {
                RemoveMultiNightDiscountPromo(rentalShoppingCartItem);
                return;
            }
            RemoveMultiNightPriceForOffer(rentalShoppingCartItem);
        }

        /// <summary>
        /// Does nothing without a current promotion. Otherwise it resets the item to one night at
        /// its default price, even if the item had no offer, removes the promotion item for its
        /// product if there is one, and sums the remaining amounts again; in the example above the
        /// item goes back to 2.00 and the promotion loses 2.00.
        /// </summary>
        private void RemoveMultiNightDiscountPromo(IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            var currentPromotion = ServiceLocator.Instance.GetService<IPromotionService>().GetPromotion();
            if (currentPromotion != null)
            {
                rentalShoppingCartItem.PricingRecord.InitialDays = 1;
                rentalShoppingCartItem.PricingRecord.InitialNight = rentalShoppingCartItem.PricingRecord.DefaultInitialNightPrice.Value;
                rentalShoppingCartItem.Price = rentalShoppingCartItem.PricingRecord.InitialNight;
                var promotionItem = currentPromotion.PromotionItems.FirstOrDefault(d => d.RentalShoppingCartItem.ProductId == rentalShoppingCartItem.ProductId);
                if (promotionItem != null)
                {
                    currentPromotion.PromotionItems.Remove(promotionItem);
                    currentPromotion.Price = currentPromotion.PromotionItems.Sum(x => x.PromotionAmount);
                }
            }
        }

        /// <summary>
        /// Resets the item to one night at its default price without checking whether an offer was
        /// applied.
        /// </summary>
        private void RemoveMultiNightPriceForOffer(IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            rentalShoppingCartItem.PricingRecord.InitialDays = 1;
            rentalShoppingCartItem.PricingRecord.InitialNight = rentalShoppingCartItem.PricingRecord.DefaultInitialNightPrice.Value;
            rentalShoppingCartItem.Price = rentalShoppingCartItem.PricingRecord.InitialNight;
        }

        /// <summary>
        /// Subtracts the amount from the promotion service from Purchase and makes that the item
        /// price; e.g. 9.99 less 2.00 gives 7.99. Every call subtracts again from the value already
        /// reduced.
        /// </summary>
        public void SetPurchasePriceForSelectedItem(CustomerOffer selectedOffer,
            IRentalShoppingCartTitleItem newLineItem, IPromotionService promotionService)
        {
            var decimalPortion = promotionService.CalcInCartOfferPromoAmount(newLineItem, selectedOffer);
            newLineItem.PricingRecord.Purchase -= decimalPortion;
            newLineItem.Price = newLineItem.PricingRecord.Purchase;
        }
    }
}
