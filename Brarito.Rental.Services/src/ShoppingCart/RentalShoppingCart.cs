/*
 * Keeps a kiosk shopping cart of title and subscription items in one list guarded by a single
 * lock, and keeps its totals, promotion and service fee in step with that list. Each successful
 * add or remove updates the subtotal groups, revalidates the promotion held by the
 * PromotionService singleton and recomputes the service fee, in that order. Change listeners are
 * then notified outside the lock. Promotion checks pick eligible title items through
 * GetTitleItemsByCriteria, and a per-intent validator turns them into a PromoCodeValidationInfo
 * whose items and price are copied onto the current promotion. After vend,
 * ReValidatePromoCodeAfterVend limits every later lookup to vended items and writes offer codes
 * into the session's PromoOfferState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Orchestration;
using Brarito.Rental.Services.Promotion;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.ShoppingCart
{
  /// <summary>
  /// The cart creates its Totals, ServiceFee, UpsellInfo and ComingSoonOptinInfo objects on first
  /// read. Totals and UpsellInfo get a reference to this cart. The promotion is not stored here:
  /// every read goes to PromotionService, so any cart instance that validates changes the same
  /// promotion object.
  /// </summary>
  public class RentalShoppingCart : IRentalShoppingCart
  {
    /// <summary>
    /// Null means the enabled flag has not been computed yet. The ServiceFeeEnabled getter fills it
    /// once.
    /// </summary>
    private bool? _serviceFeeEnabled;
    /// <summary>
    /// This is the only storage for cart items, and it keeps them in insertion order. Most members
    /// read or change it under _syncObject, and the public list properties hand out copies rather
    /// than this list.
    /// </summary>
    private IList<IBaseRentalShoppingCartItem> _items = (IList<IBaseRentalShoppingCartItem>) new List<IBaseRentalShoppingCartItem>();
    private bool _inCartTitleMarketing = false;
    private IUpsellInfo _upsellInfo;
    private IComingSoonOptinInfo _comingSoonOptinInfo;
    /// <summary>
    /// Created lazily by the Totals property with a reference back to this cart. UpdateServiceFee
    /// reads SubTotal from it.
    /// </summary>
    private ITotals _totals;
    /// <summary>
    /// Created lazily by the ServiceFee getter, or replaced through its setter. UpdateServiceFee
    /// overwrites DefaultAmount, TaxRate and ActualAmount on whichever object is current.
    /// </summary>
    private IServiceFee _serviceFee;
    /// <summary>
    /// Set by the constructor and by SetDefaultServiceFee. It is the full fee charged whenever the
    /// fee applies.
    /// </summary>
    private decimal _defaultServiceFee;
    /// <summary>
    /// Fixed for the life of the cart, and copied onto the fee object on every UpdateServiceFee
    /// call.
    /// </summary>
    private decimal _defaultServiceFeeTaxRate;
    /// <summary>
    /// A C# lock can be re-entered by the thread that holds it. That is why AddTitleItem can hold
    /// it while calling HasTitleItem, TitleItems and BaseAddItem, which lock it again, without
    /// deadlocking.
    /// </summary>
    private readonly object _syncObject = new object();
    /// <summary>
    /// Set once by ReValidatePromoCodeAfterVend. From then on, GetTitleItemsByCriteria returns only
    /// items whose Status is VendComplete.
    /// </summary>
    private bool _isAfterVend = false;

    /// <summary>
    /// The cart starts empty, with all in-cart offer flags false and no fee object until one is
    /// first read.
    /// </summary>
    public RentalShoppingCart(Guid shoppingSessionId, decimal defaultServiceFee, decimal defaultServiceFeeTaxRate)
    {
      this.ShoppingSessionId = shoppingSessionId;
      this._defaultServiceFee = defaultServiceFee;
      this._defaultServiceFeeTaxRate = defaultServiceFeeTaxRate;
    }

    /// <summary>
    /// The fee is recalculated at once, so ActualAmount switches to the new default whenever the
    /// fee applies. No OnChange notification is raised here.
    /// </summary>
    public void SetDefaultServiceFee(decimal defaultServiceFee)
    {
      this._defaultServiceFee = defaultServiceFee;
      this.UpdateServiceFee();
    }

    /// <summary>
    /// Fixed at 5. IsFull compares the item count against it.
    /// </summary>
    public int MaximumCapacity
    {
      get
      {
        return 5;
      }
    }

    /// <summary>
    /// Raised after a successful add, after a remove that found the item, after a Clear that
    /// emptied a non-empty cart, and when TriggerChangeNotification is called.
    /// </summary>
    public event RentalShoppingCartChanged OnChange;

    /// <summary>
    /// Lets callers raise OnChange after changing item state in place, such as pricing or loyalty
    /// flags, which the cart cannot see.
    /// </summary>
    public void TriggerChangeNotification()
    {
      // The handler is copied to a local first, so a handler removed between the null check and
      // the call cannot cause a null invocation.
      RentalShoppingCartChanged onChange = this.OnChange;
      if (onChange == null)
        return;
      onChange((IRentalShoppingCart) this);
    }

    /// <summary>
    /// The cart's identifier for its shopping session. ShoppingSession uses it as a string key, and
    /// ShallowClone passes it on to the copy.
    /// </summary>
    public Guid ShoppingSessionId { get; private set; }

    /// <summary>
    /// Sends each item to the matching typed add. Title items go in with a null pricing record, so
    /// their pricing is looked up. Any other type, including null, is logged and returns false
    /// without changing the cart.
    /// </summary>
    public bool AddItem(IBaseRentalShoppingCartItem rentalShoppingCartItem)
    {
      bool flag = false;
      if (rentalShoppingCartItem is IRentalShoppingCartTitleItem)
        flag = this.AddTitleItem(rentalShoppingCartItem as IRentalShoppingCartTitleItem, (IPricingRecord) null);
      else if (rentalShoppingCartItem is IRentalShoppingCartSubscriptionItem)
        flag = this.AddSubscriptionItem(rentalShoppingCartItem as IRentalShoppingCartSubscriptionItem);
      else
        LogHelper.Instance.Log(string.Format("Unable to add item of type {0} to shopping cart", rentalShoppingCartItem?.GetType()));
      return flag;
    }

    /// <summary>
    /// Returns true only when the item was added. A null item or a duplicate ProductId returns
    /// false and raises no notification. A non-null pricingRecord overrides the record the pricing
    /// service would otherwise supply.
    /// </summary>
    public bool AddTitleItem(IRentalShoppingCartTitleItem rentalShoppingCartTitleItem, IPricingRecord pricingRecord)
    {
      bool flag = false;
      // The lock is held from the duplicate check through the insert. Two threads adding the same
      // ProductId therefore cannot both pass the check.
      lock (this._syncObject)
      {
        if (rentalShoppingCartTitleItem != null)
        {
          // A title's ProductId may appear only once in the cart; a duplicate is logged and
          // rejected.
          if (!this.HasTitleItem(rentalShoppingCartTitleItem.ProductId))
          {
            // Pricing is set before the add because the promo and fee recalculation inside
            // BaseAddItem read PricingRecord.
            this.SetRentalShoppingCartItemPricing(rentalShoppingCartTitleItem, pricingRecord);
            // BaseAddItem raises OnChange itself. Listeners are called while this method still
            // holds the lock, before the log line and the repeated recalculation below.
            flag = this.BaseAddItem((IBaseRentalShoppingCartItem) rentalShoppingCartTitleItem);
            LogHelper.Instance.Log("Adding to Rental Shopping Cart: {0} Item: {1}", (object) this.ShoppingSessionId, (object) rentalShoppingCartTitleItem);
            // This repeats the recalculation BaseAddItem has already done; the results match
            // because the cart has not changed since.
            this.Totals.UpdateSubTotalGroups();
            this.ValidateAndUpdatePromoCode();
            this.UpdateServiceFee();
          }
          else
            LogHelper.Instance.Log(string.Format("Unable to add item with product title id {0}.  Product title id is already in the shopping cart.", rentalShoppingCartTitleItem.ProductId));
        }
      }
      return flag;
    }

    /// <summary>
    /// Subscriptions are not priced here. They go straight to BaseAddItem once the type check
    /// passes, and the method returns false otherwise.
    /// </summary>
    public bool AddSubscriptionItem(IRentalShoppingCartSubscriptionItem rentalShoppingCartSubscriptionItem)
    {
      bool flag = false;
      lock (this._syncObject)
      {
        IRentalShoppingCartSubscriptionItem subscriptionItem = rentalShoppingCartSubscriptionItem;
        // A null item or one with no SubscriptionProduct is ignored without logging. At most one
        // subscription of each SubscriptionType is allowed.
        if ((subscriptionItem != null ? subscriptionItem.SubscriptionProduct : (ISubscriptionProduct) null) != null)
        {
          // Every subscription item in the list came through this method with a non-null
          // SubscriptionProduct, so the lambda can read SubscriptionType from stored items without
          // a null check.
          if (!this.SubscriptionItems.Any<IRentalShoppingCartSubscriptionItem>((Func<IRentalShoppingCartSubscriptionItem, bool>) (x => x.SubscriptionProduct.SubscriptionType == rentalShoppingCartSubscriptionItem.SubscriptionProduct.SubscriptionType)))
            flag = this.BaseAddItem((IBaseRentalShoppingCartItem) rentalShoppingCartSubscriptionItem);
          else
            LogHelper.Instance.Log(string.Format("Unable to add item with subscription type {0}.  Subscription type is already in the shopping cart.", rentalShoppingCartSubscriptionItem?.SubscriptionProduct?.SubscriptionType));
        }
      }
      return flag;
    }

    /// <summary>
    /// This is the common insert for both item kinds. It does not check capacity or duplicates; the
    /// typed add methods do the duplicate checks before calling it.
    /// </summary>
    private bool BaseAddItem(IBaseRentalShoppingCartItem baseRentalShoppingCartItem)
    {
      bool flag = false;
      lock (this._syncObject)
      {
        if (baseRentalShoppingCartItem != null)
        {
          // Items added after an in-cart offer has been made are marked Promotional, and that mark
          // stays on the item.
          baseRentalShoppingCartItem.Sequence = !this.InCartPromoOfferMade ? RentalShoppingCartItemSequence.Normal : RentalShoppingCartItemSequence.Promotional;
          // The list changes first, then the subtotal groups, then the promotion, then the fee.
          // The fee is last so it reads Totals.SubTotal after the new item is counted.
          this._items.Add(baseRentalShoppingCartItem);
          this.Totals.UpdateSubTotalGroups();
          this.ValidateAndUpdatePromoCode();
          this.UpdateServiceFee();
          flag = true;
        }
      }
      // Listeners are notified outside the lock so a handler that reads the cart cannot deadlock
      // with another thread.
      RentalShoppingCartChanged onChange = this.OnChange;
      if (onChange != null)
        onChange((IRentalShoppingCart) this);
      return flag;
    }

    /// <summary>
    /// Items are matched by the list's Contains and Remove. If the item is not found, nothing
    /// changes and no notification is raised. Each removal is logged as user-removed whatever the
    /// userRemoved argument is.
    /// </summary>
    public void RemoveItem(IBaseRentalShoppingCartItem rentalShoppingCartItem, bool userRemoved)
    {
      bool flag = false;
      lock (this._syncObject)
      {
        // Contains and Remove run under the same lock, so the item cannot vanish between the check
        // and the removal.
        if (rentalShoppingCartItem != null && this._items.Contains(rentalShoppingCartItem))
        {
          this._items.Remove(rentalShoppingCartItem);
          flag = true;
          // The subtotal groups are refreshed right after the removal, before the promotion and
          // fee are recomputed from them.
          this.Totals.UpdateSubTotalGroups();
          if (rentalShoppingCartItem is IRentalShoppingCartTitleItem)
          {
            IRentalShoppingCartTitleItem shoppingCartTitleItem = rentalShoppingCartItem as IRentalShoppingCartTitleItem;
            LogHelper instance = LogHelper.Instance;
            string str = "User removed shopping cart title item {0} {1}";
            object[] objArray = new object[2];
            objArray[0] = (object) shoppingCartTitleItem?.SortName;
            int index = 1;
            long? nullable;
            if (shoppingCartTitleItem == null)
            {
              nullable = new long?();
            }
            else
            {
              nullable = new long?(shoppingCartTitleItem.ProductId);
            }
            objArray[index] = (object) nullable;
            instance.Log(str, objArray);
          }
          else if (rentalShoppingCartItem is IRentalShoppingCartSubscriptionItem)
          {
            IRentalShoppingCartSubscriptionItem subscriptionItem = rentalShoppingCartItem as IRentalShoppingCartSubscriptionItem;
            LogHelper instance = LogHelper.Instance;
            string str = "User removed shopping cart subscription item. Type= {0} {1}";
            object[] objArray = new object[2];
            int index1 = 0;
            SubscriptionType? nullable;
            if (subscriptionItem == null)
            {
              nullable = new SubscriptionType?();
            }
            else
            {
              ISubscriptionProduct subscriptionProduct = subscriptionItem.SubscriptionProduct;
              nullable = subscriptionProduct != null ? new SubscriptionType?(subscriptionProduct.SubscriptionType) : new SubscriptionType?();
            }
            objArray[index1] = (object) nullable;
            int index2 = 1;
            ISubscriptionProduct subscriptionProduct1;
            if (subscriptionItem == null)
            {
              subscriptionProduct1 = (ISubscriptionProduct) null;
            }
            else
            {
              subscriptionProduct1 = subscriptionItem.SubscriptionProduct;
            }
            objArray[index2] = (object) subscriptionProduct1?.SubscriptionId;
            instance.Log(str, objArray);
          }
          else
            LogHelper.Instance.Log(string.Format("Removed shopping cart item of unknown type. {0}", rentalShoppingCartItem));
          // Removing an item frees space, so the cart-full messages can be shown again.
          Session.Session.Instance.BrowseState.ShoppingCartFullMessagesShown = false;
          this.ValidateAndUpdatePromoCode();
          this.UpdateServiceFee();
          // Pending earned points are cleared after a removal and have to be computed again by
          // whoever sets them.
          this.ClearLoyaltyPointsToBeEarned();
        }
      }
      if (!flag)
        return;
      RentalShoppingCartChanged onChange = this.OnChange;
      if (onChange == null)
        return;
      onChange((IRentalShoppingCart) this);
    }

    /// <summary>
    /// Clear does not reset the promotion, the service fee or the in-cart offer flags.
    /// </summary>
    public void Clear()
    {
      // The flag records whether anything was removed, so an already empty cart raises no
      // notification.
      bool flag = false;
      lock (this._syncObject)
      {
        // Totals are refreshed inside the lock. Loyalty records on the removed items are not
        // touched.
        if (this._items.Count > 0)
          flag = true;
        this._items.Clear();
        this.Totals.UpdateSubTotalGroups();
      }
      if (!flag)
        return;
      RentalShoppingCartChanged onChange = this.OnChange;
      if (onChange == null)
        return;
      onChange((IRentalShoppingCart) this);
    }

    /// <summary>
    /// The index follows insertion order, the same order Items returns.
    /// </summary>
    public IBaseRentalShoppingCartItem GetItem(int index)
    {
      IBaseRentalShoppingCartItem shoppingCartItem = (IBaseRentalShoppingCartItem) null;
      lock (this._syncObject)
      {
        // A negative index is not checked and would throw from the list indexer; an index past the
        // end returns null.
        if (index < this._items.Count)
          shoppingCartItem = this._items[index];
      }
      return shoppingCartItem;
    }

    /// <summary>
    /// This returns a copy, so callers can iterate it while other threads change the cart.
    /// </summary>
    public IList<IBaseRentalShoppingCartItem> Items
    {
      // The lock covers only the copy. Items added or removed afterwards do not show up in a list
      // already returned.
      get
      {
        lock (this._syncObject)
        {
          List<IBaseRentalShoppingCartItem> rentalShoppingCartItemList = new List<IBaseRentalShoppingCartItem>();
          rentalShoppingCartItemList.AddRange((IEnumerable<IBaseRentalShoppingCartItem>) this._items);
          return (IList<IBaseRentalShoppingCartItem>) rentalShoppingCartItemList;
        }
      }
    }

    /// <summary>
    /// Filters the item list down to title items, keeping their insertion order. Each read builds a
    /// new list, so members that read TitleItems several times take a separate copy each time.
    /// </summary>
    public IList<IRentalShoppingCartTitleItem> TitleItems
    {
      get
      {
        lock (this._syncObject)
        {
          List<IRentalShoppingCartTitleItem> cartTitleItemList = new List<IRentalShoppingCartTitleItem>();
          cartTitleItemList.AddRange(this._items.Where<IBaseRentalShoppingCartItem>((Func<IBaseRentalShoppingCartItem, bool>) (x => x is IRentalShoppingCartTitleItem)).Select<IBaseRentalShoppingCartItem, IRentalShoppingCartTitleItem>((Func<IBaseRentalShoppingCartItem, IRentalShoppingCartTitleItem>) (x => x as IRentalShoppingCartTitleItem)));
          return (IList<IRentalShoppingCartTitleItem>) cartTitleItemList;
        }
      }
    }

    /// <summary>
    /// Same as TitleItems but for subscription items. Callers such as AddSubscriptionItem rely on
    /// it reflecting the list at the moment of the call.
    /// </summary>
    public IList<IRentalShoppingCartSubscriptionItem> SubscriptionItems
    {
      get
      {
        lock (this._syncObject)
        {
          List<IRentalShoppingCartSubscriptionItem> subscriptionItemList = new List<IRentalShoppingCartSubscriptionItem>();
          subscriptionItemList.AddRange(this._items.Where<IBaseRentalShoppingCartItem>((Func<IBaseRentalShoppingCartItem, bool>) (x => x is IRentalShoppingCartSubscriptionItem)).Select<IBaseRentalShoppingCartItem, IRentalShoppingCartSubscriptionItem>((Func<IBaseRentalShoppingCartItem, IRentalShoppingCartSubscriptionItem>) (x => x as IRentalShoppingCartSubscriptionItem)));
          return (IList<IRentalShoppingCartSubscriptionItem>) subscriptionItemList;
        }
      }
    }

    /// <summary>
    /// Matches on ProductId only, so any title item with that ID counts, whatever its action or
    /// disc number. AddTitleItem uses this for its duplicate rule.
    /// </summary>
    public bool HasTitleItem(long productId)
    {
      lock (this._syncObject)
        return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.ProductId == productId));
    }

    /// <summary>
    /// Returns true when any kiosk product of the rollup is already in the cart by ProductId. A
    /// null rollup or a null KioskProducts list gives false. The loop does not stop at the first
    /// match, but the result is the same.
    /// </summary>
    public bool HasAnyTitleRollupTitle(ITitleRollupProduct titleRollupProduct)
    {
      lock (this._syncObject)
      {
        bool flag = false;
        if (titleRollupProduct != null && titleRollupProduct.KioskProducts != null)
        {
          foreach (ITitleProduct kioskProduct in titleRollupProduct.KioskProducts)
          {
            if (this.HasTitleItem(kioskProduct.ProductId))
              flag = true;
          }
        }
        return flag;
      }
    }

    /// <summary>
    /// Both SubscriptionType and SubscriptionId must match. A null argument gives false.
    /// </summary>
    public bool HasSubscriptionItem(ISubscriptionProduct subscriptionProduct)
    {
      lock (this._syncObject)
        return subscriptionProduct != null && ((IEnumerable<IRentalShoppingCartSubscriptionItem>) this.SubscriptionItems).Any<IRentalShoppingCartSubscriptionItem>((Func<IRentalShoppingCartSubscriptionItem, bool>) (x => x.SubscriptionProduct.SubscriptionType == subscriptionProduct.SubscriptionType && x.SubscriptionProduct.SubscriptionId == subscriptionProduct.SubscriptionId));
    }

    /// <summary>
    /// Matches on type alone, and skips stored items without a SubscriptionProduct.
    /// </summary>
    public bool HasSubscriptionItem(SubscriptionType subscriptionType)
    {
      lock (this._syncObject)
        return this.SubscriptionItems.Any<IRentalShoppingCartSubscriptionItem>((Func<IRentalShoppingCartSubscriptionItem, bool>) (x => (x != null ? x.SubscriptionProduct : (ISubscriptionProduct) null) != null && x.SubscriptionProduct.SubscriptionType == subscriptionType));
    }

    /// <summary>
    /// Only title items are checked, so subscription items never match an action.
    /// </summary>
    public bool HasItemAction(RentalShoppingCartItemAction action)
    {
      lock (this._syncObject)
        return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.Action == action));
    }

    /// <summary>
    /// Both ProductId and Action must match on the same title item.
    /// </summary>
    public bool HasItemWithAction(long productId, RentalShoppingCartItemAction action)
    {
      lock (this._syncObject)
        return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.ProductId == productId && x.Action == action));
    }

    /// <summary>
    /// True when any title item is flagged MultiDisc, whatever its disc number.
    /// </summary>
    public bool HasMultiDiscItem()
    {
      lock (this._syncObject)
        return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.MultiDisc));
    }

    /// <summary>
    /// Counts titles and subscriptions together.
    /// </summary>
    public int Count
    {
      get
      {
        lock (this._syncObject)
          return this._items.Count;
      }
    }

    public bool IsFull
    {
      get
      {
        // Full is judged on all items, titles and subscriptions together, against a fixed limit of
        // 5. AddItem does not check this itself.
        lock (this._syncObject)
          return this._items.Count >= this.MaximumCapacity;
      }
    }

    /// <summary>
    /// Created on the first read and kept for the life of the cart. The created object gets this
    /// cart.
    /// </summary>
    public IUpsellInfo UpsellInfo
    {
      get
      {
        if (this._upsellInfo == null)
          this._upsellInfo = (IUpsellInfo) new UpsellInfo(this);
        return this._upsellInfo;
      }
    }

    /// <summary>
    /// Created on the first read. Abandon reads its OptInItems to decide whether to send opt-ins.
    /// </summary>
    public IComingSoonOptinInfo ComingSoonOptInInfo
    {
      get
      {
        if (this._comingSoonOptinInfo == null)
          this._comingSoonOptinInfo = (IComingSoonOptinInfo) new ComingSoonOptinInfo();
        return this._comingSoonOptinInfo;
      }
    }

    /// <summary>
    /// The promotion belongs to PromotionService, so clearing it affects every reader of that
    /// service, not only this cart.
    /// </summary>
    public void ClearPromoCode()
    {
      LogHelper.Instance.Log("> Clear Promo Code was called");
      PromotionService.Instance?.ClearPromotion();
    }

    /// <summary>
    /// Each read asks the service again. After ClearPromoCode, later reads in the same method see
    /// whatever the service returns at that point.
    /// </summary>
    public Brarito.Rental.Model.IPromotion Promotion
    {
      get
      {
        return PromotionService.Instance.GetPromotion();
      }
    }

    /// <summary>
    /// Returns the value set by the constructor or SetDefaultServiceFee. The fee actually charged
    /// is ServiceFee.ActualAmount.
    /// </summary>
    public decimal DefaultServiceFee
    {
      get
      {
        return this._defaultServiceFee;
      }
    }

    /// <summary>
    /// Runs without taking the lock itself. It is called from inside the locked add and remove
    /// paths and from SetDefaultServiceFee. Example: subtotal 3.00 with one empty-case item at
    /// purchase price 1.00 and a default fee of 0.50 gives 3.00 - 1.00 = 2.00, which is above zero,
    /// so the fee is 0.50. A cart holding only that empty case gives 1.00 - 1.00 = 0, so the fee is
    /// 0.
    /// </summary>
    public void UpdateServiceFee()
    {
      // The old fee is captured before it is recalculated, so a log line is written only when the
      // fee actually changes.
      decimal num1 = this.ServiceFee?.ActualAmount ?? 0M;
      // The purchase prices of empty-case items are left out of the subtotal check, so a cart
      // holding only empty cases is charged no service fee.
      decimal num2 = this.TitleItems.Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x?.TitleProduct?.IsEmptyCase ?? false)).Sum<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PurchasePrice));
      this.TitleItems.Count<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => !x?.TitleProduct?.IsEmptyCase ?? false));
      // The default amount and tax rate are copied on every call, so a new default from
      // SetDefaultServiceFee reaches the fee object.
      this.ServiceFee.DefaultAmount = this._defaultServiceFee;
      this.ServiceFee.TaxRate = this._defaultServiceFeeTaxRate;
      // The fee is all or nothing: if anything non-empty-case remains after the subtraction, the
      // full default fee applies; otherwise the fee is zero.
      this.ServiceFee.ActualAmount = this.Totals.SubTotal - num2 <= 0M ? 0M : this._defaultServiceFee;
      // The amount is read back after it is set, so the comparison and the log use the value the
      // fee object now holds.
      decimal num3 = this.ServiceFee?.ActualAmount ?? 0M;
      if (!(num1 != num3))
        return;
      LogHelper.Instance.Log(string.Format("Setting service fee: {0}", num3));
    }

    /// <summary>
    /// This runs after every add and remove. The in-cart offers are checked first and may clear the
    /// promotion. The promotion that remains is then checked again by its intent, and the
    /// promotion's item lists are rebuilt from the result.
    /// </summary>
    public IPromoCodeValidationInfo ValidateAndUpdatePromoCode()
    {
      // The branches below replace this object only in some cases. The rent-two branch never does,
      // so it leaves this fresh result in place unless a later step replaces it.
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      try
      {
        // Only one in-cart offer branch runs. A free offer takes precedence over rent-two, which
        // takes precedence over a regular accepted in-cart offer.
        if (PromotionService.Instance.IsFreeInCartOfferRunning)
        {
          codeValidationInfo = PromotionService.Instance.ValidateFreeInCartOffer();
          if (!codeValidationInfo.IsCartValid && this.InCartPromoOfferMade)
          {
            this.ClearPromoCode();
            this.InCartPromoOfferMade = false;
          }
        }
        else if (PromotionService.Instance.IsRentTwoInCartOfferRunning)
        {
          // Only the number of qualifying items from the rent-two check is used. Example: one
          // qualifying rental gives a count of 1, which is below 2, so an offer that was made is
          // withdrawn.
          int? count = PromotionService.Instance?.ValidateRentTwoInCartPromo()?.QualifyingItems?.Count<IRentalShoppingCartTitleItem>();
          int num = 2;
          // With a null count, GetValueOrDefault gives 0, so a failed rent-two lookup counts as
          // fewer than two qualifying items and removes the offer.
          if (count.GetValueOrDefault() < num && this.InCartPromoOfferMade)
          {
            this.ClearPromoCode();
            this.InCartPromoOfferMade = false;
            // Unlike the free-offer branch, this branch also resets InCartPromoOfferCancel, so the
            // cart returns to a no-offer state.
            this.InCartPromoOfferCancel = false;
          }
        }
        else if (this.InCartPromoOfferAccepted)
        {
          // The regular in-cart check gets the whole cart. Its result becomes the method's result
          // unless a later validator below replaces it.
          codeValidationInfo = PromotionService.Instance.ValidateRegularInCartPromo((IRentalShoppingCart) this);
          // A regular in-cart offer sets a promotion only when none is present yet, so one entered
          // earlier is not overwritten.
          if (codeValidationInfo.IsCartValid && this.Promotion == null)
          {
            // Only one of the two promotion setters runs. The first-night-free item offer takes
            // precedence over the fixed-price one, and the fixed price comes from the validation
            // result.
            if (PromotionService.Instance.IsFirstNightFreeItemInCartOfferRunning)
              PromotionService.Instance.SetPromoToFirstNightFreeItemInCart((IRentalShoppingCart) this);
            else
              PromotionService.Instance.SetPromoToFixedPriceInCart((IRentalShoppingCart) this, codeValidationInfo.Price);
          }
        }
        // A digital purchase promotion is checked with the game validator here. A failure clears
        // it before the general check below.
        if (this.Promotion?.Intent == PromotionIntentCode.DigitalPurchase && !PromotionService.Instance.IsFreeInCartOfferRunning)
        {
          // If this check passes, DigitalPurchase is validated again with the same function in the
          // intent dispatch below, unless an in-cart offer is accepted.
          codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateFirstNightGame), this.Promotion);
          if (!codeValidationInfo.IsCartValid)
            this.ClearPromoCode();
        }
        // The free one-night-rental promotion lasts only while an item flagged for it stays in the
        // cart.
        if ((this.Promotion?.IsBraritoPlusFreeOneNightRental ?? false) && !this.HasBraritoPlusFreeOneNightRentalSelected)
          this.ClearPromoCode();
        // Promotion is read again here because the steps above may have cleared it. Nothing below
        // runs when no promotion is left.
        if (this.Promotion != null)
        {
          // Accepted in-cart offers skip the intent check, so they keep whatever the offer branch
          // set above.
          if (!this.InCartPromoOfferAccepted)
          {
            // The free one-night-rental flag is tested before Intent, so it wins whatever the
            // intent is. DollarOff goes to the title-specific validator when campaign titles
            // exist, and to the fixed-value validator otherwise. An intent matched by none of
            // these tests keeps whatever codeValidationInfo holds from the steps above.
            if (this.Promotion.IsBraritoPlusFreeOneNightRental)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateBraritoPlusFreeOneNightRental), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.Rxgx)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateRxGxPromo), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.Flat)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidatePercentOffPromo), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.FirstNightDvd)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateFirstNightDvd), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.FirstNightBluRay)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateFirstNightBluRay), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.FirstNightGame || this.Promotion.Intent == PromotionIntentCode.DigitalPurchase)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateFirstNightGame), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.FirstNightFree)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateFirstNightFree), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.DollarOff && (this.Promotion.CampaignTitles?.Titles?.Count ?? 0) > 0)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateTitleSpecificPromo), this.Promotion);
            else if (this.Promotion.Intent == PromotionIntentCode.DollarOff)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.ValidateFixedValuePromo), this.Promotion);
            else if (this.Promotion.IsExternallyValidated)
              codeValidationInfo = this.ValidatePromoConsideringConditions(new RentalShoppingCart.PromotionValidationFunction(this.SetResultForExternallyValidatedPromo), this.Promotion);
          }
          // Externally validated promotions keep their own item lists and price. All others are
          // reset from this validation, so an invalid cart ends up with empty lists.
          if (!this.Promotion.IsExternallyValidated)
          {
            this.Promotion.QualifyingItems.Clear();
            this.Promotion.PromotionItems.Clear();
            // Price and Percent are copied even when the cart is invalid. For example, an invalid
            // Rxgx result writes a price of 0.
            this.Promotion.Price = codeValidationInfo.Price;
            this.Promotion.Percent = codeValidationInfo.Percent;
            if (codeValidationInfo.IsCartValid)
            {
              // The validator's items are copied one by one into the promotion's own lists, which
              // were just cleared, rather than replacing the list objects.
              codeValidationInfo.QualifyingItems.ForEach<IRentalShoppingCartTitleItem>((Action<IRentalShoppingCartTitleItem>) (x => this.Promotion.QualifyingItems.Add(x)));
              codeValidationInfo.PromotionItems.ForEach<IPromotionItem>((Action<IPromotionItem>) (x => this.Promotion.PromotionItems.Add(x)));
            }
          }
          // A null argument formats as an empty string, so only the failure reasons that apply
          // appear in the log line.
          LogHelper.Instance.Log(string.Format("Validate Promo {0}.  IsValid:{1}{2}{3}{4}  Total Promo discounts: {5}", this.Promotion?.Intent, codeValidationInfo.IsCartValid, codeValidationInfo.IsCartInvalidBecauseOfFlashDeal ? " InvalidBecauseOfFlashDeal" : null, codeValidationInfo.IsCartInvalidBecauseOfMultiNightPricing ? " InvalidBecauseOfMultiNightPricing" : null, codeValidationInfo.IsCartInvalidBecauseOfDiscountRestriction ? " InvalidBecauseOfDiscountRestriction" : null, codeValidationInfo.Price));
          LogHelper.Instance.Log("Promo Qualifying items: {0}", (object) codeValidationInfo.QualifyingItems.Select<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).ToList<long>().Join<long>(", "));
          LogHelper.Instance.Log("Promo Redemption items: {0}", codeValidationInfo.PromotionItems.Select<IPromotionItem, string>((Func<IPromotionItem, string>) (x => string.Format("{0} {1:C2}", x.RentalShoppingCartItem?.ProductId, x.PromotionAmount))).ToList<string>().Join<string>(", "));
          // Loyalty-redeemed titles are logged with their first-night price. This is the amount
          // the next line totals as loyalty discounts.
          LogHelper.Instance.Log("Loyalty Redemption items: {0}", this.TitleItems.Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x?.LoyaltyPointsRecord?.ToBeRedeemed ?? false)).Select<IRentalShoppingCartTitleItem, string>((Func<IRentalShoppingCartTitleItem, string>) (x => string.Format("{0} {1:C2}", x.ProductId, (x?.PricingRecord?.InitialNight ?? 0M)))).ToList<string>().Join<string>(", "));
          LogHelper.Instance.Log("Total Loyalty discounts {0}", (object) this.TitleItems.Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x?.LoyaltyPointsRecord?.ToBeRedeemed ?? false)).Sum<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x?.PricingRecord?.InitialNight ?? 0M)));
          // The overall discount comes from Totals and is logged after the promotion's lists are
          // updated.
          LogHelper.Instance.Log("Total discounts {0}", (object) this.Totals.DiscountAmountUsed);
        }
      }
      catch (Exception ex)
      {
        // Any changes made before the exception, such as a cleared promotion or emptied item
        // lists, are not rolled back. The caller gets an invalid result.
        LogHelper.Instance.LogException(string.Format("Exception validating {0} promo", this.Promotion?.Intent), ex);
        // Whatever object codeValidationInfo referred to when the exception was thrown is marked
        // invalid and returned.
        codeValidationInfo.IsCartValid = false;
      }
      return codeValidationInfo;
    }

    /// <summary>
    /// This sets _isAfterVend first, so every later criteria lookup sees only items whose vend
    /// completed. The flag is never reset on this cart instance.
    /// </summary>
    public void ReValidatePromoCodeAfterVend()
    {
      // The flag is set before any validation below, so the product-specific revalidation already
      // sees only vended items.
      this._isAfterVend = true;
      // The offer and its accepted flag are read once, up front. Later changes to the session do
      // not affect the local copies.
      CustomerOffer customerOffer = Session.Session.Instance?.PromoOfferState?.SelectedOffer;
      int num;
      bool? nullable = Session.Session.Instance?.PromoOfferState?.WasOfferAccepted;
      if (nullable.HasValue)
      {
        num = nullable.GetValueOrDefault() ? 1 : 0;
      }
      else
      {
        num = 0;
      }
      // A missing session, offer state or flag counts as not accepted.
      bool flag = num != 0;
      // Without a promotion, the method goes straight to recording offer codes when an offer was
      // accepted.
      if (this.Promotion != null)
      {
        // The flag is set on every promotion present, whether or not it is revalidated below.
        this.Promotion.IsValidatedPostVend = true;
        // Only product-specific promotions are validated again. Other promotions keep their items
        // and price from before the vend.
        if (this.Promotion.IsProductSpecific)
          this.ValidateAndUpdatePromoCode();
        if (customerOffer != null && flag)
        {
          // Per-item offers keep only the vended discs. If nothing is left (Price 0), the selected
          // offer is dropped.
          if (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.UseDiscountsForPmnpOffers && customerOffer.DiscountType == OfferDiscountType.PMNP || customerOffer.OfferScopeType == OfferScopeType.VendProduct && this.Promotion.IsProductSpecific)
          {
            this.RemoveNonVendedPromoItems();
            if (this.Promotion.Price == 0M)
            {
              // The local customerOffer stays set here, so codes are still recorded below. When
              // Price fell to 0 because every item was removed, the recorded list is empty.
              Session.Session.Instance.PromoOfferState.SelectedOffer = (CustomerOffer) null;
              Session.Session.Instance.PromoOfferState.WasOfferAccepted = false;
            }
          }
          else if (this.TitleItems.All<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (i => i.Status != LineItemStatus.VendComplete)) && customerOffer.DiscountType != OfferDiscountType.PartnershipDiscount)
          {
            Session.Session.Instance.PromoOfferState.SelectedOffer = (CustomerOffer) null;
            // The local offer is cleared too, so no codes are recorded below. A partnership
            // discount keeps its offer even when nothing was vended.
            customerOffer = (CustomerOffer) null;
            Session.Session.Instance.PromoOfferState.WasOfferAccepted = false;
          }
        }
      }
      // flag was computed before any session reset above, so it stays true even after
      // WasOfferAccepted is set to false.
      if (!flag)
        return;
      // Codes are recorded only when the offer carries a non-empty discount code.
      if (!string.IsNullOrEmpty(customerOffer?.OfferDiscountCode))
      {
        this.RecordOfferCodesForDiscsUsingOffer(customerOffer);
      }
    }

    /// <summary>
    /// With a promotion, every remaining promotion item is recorded. Without one, only vended items
    /// are recorded: a PMNP item needs its priced days to equal the offer's nights, and any other
    /// item must be a purchase whose price differs from its purchase price. The result replaces the
    /// codes held in the session.
    /// </summary>
    private void RecordOfferCodesForDiscsUsingOffer(CustomerOffer acceptedOffer)
    {
      // The session list is always replaced, even with an empty list. Codes from an earlier call
      // do not survive.
      List<IDiscOfferCode> discOfferCodeList = new List<IDiscOfferCode>();
      if (this.Promotion != null)
      {
        // A promotion with no items writes an empty list, and the vended-items branch below does
        // not run as a fallback.
        if ((this.Promotion.PromotionItems?.Count ?? 0) > 0)
        {
          foreach (IPromotionItem promotionItem in this.Promotion.PromotionItems)
            discOfferCodeList.Add((IDiscOfferCode) new DiscOfferCode()
            {
              Barcode = promotionItem.RentalShoppingCartItem.Barcode,
              OfferCode = acceptedOffer.OfferDiscountCode
            });
        }
      }
      else
      {
        foreach (IRentalShoppingCartTitleItem titleItem in (IEnumerable<IRentalShoppingCartTitleItem>) this.TitleItems)
        {
          // Items that were not vended are skipped whatever the offer type.
          if (titleItem.Status == LineItemStatus.VendComplete)
          {
            if (acceptedOffer.DiscountType == OfferDiscountType.PMNP)
            {
              // The offer product is matched by ProductId, and only the first match is used.
              OfferProduct offerProduct = acceptedOffer.OfferProducts.FirstOrDefault<OfferProduct>((Func<OfferProduct, bool>) (o => o.ProductId == titleItem.ProductId));
              if (offerProduct != null)
              {
                int? initialDays = titleItem.PricingRecord.InitialDays;
                int? nullable1;
                // The offer's byte night count is widened to int? so it can be compared with the
                // item's InitialDays.
                byte? numberOfNights = offerProduct.NumberOfNights;
                if (!numberOfNights.HasValue)
                {
                  nullable1 = new int?();
                }
                else
                {
                  nullable1 = new int?((int) numberOfNights.GetValueOrDefault());
                }
                int? nullable2 = nullable1;
                // This is lifted nullable equality: two missing values count as equal, so an item
                // with no InitialDays matches an offer product with no NumberOfNights.
                if (initialDays.GetValueOrDefault() == nullable2.GetValueOrDefault() & initialDays.HasValue == nullable2.HasValue)
                  discOfferCodeList.Add((IDiscOfferCode) new DiscOfferCode()
                  {
                    Barcode = titleItem.Barcode,
                    OfferCode = acceptedOffer.OfferDiscountCode
                  });
              }
            }
            else if (titleItem.Action == RentalShoppingCartItemAction.Purchase && titleItem.Price != titleItem.PurchasePrice)
              discOfferCodeList.Add((IDiscOfferCode) new DiscOfferCode()
              {
                Barcode = titleItem.Barcode,
                OfferCode = acceptedOffer.OfferDiscountCode
              });
          }
        }
      }
      // This overwrites the session's disc codes in one assignment once the whole list is built.
      Session.Session.Instance.PromoOfferState.DiscOfferCodes = discOfferCodeList;
    }

    /// <summary>
    /// Drops promotion items whose cart title did not finish vending. Titles are matched by
    /// ProductId, so a promotion item whose product is no longer in the cart counts as not vended
    /// and is removed.
    /// </summary>
    private void RemoveNonVendedPromoItems()
    {
      // Removals are collected first and applied in a second loop, so the collection is not
      // changed while it is being enumerated.
      List<IPromotionItem> promotionItemList = new List<IPromotionItem>();
      foreach (IPromotionItem promotionItem in this.Promotion.PromotionItems)
      {
        IPromotionItem promoItem = promotionItem;
        IRentalShoppingCartTitleItem shoppingCartTitleItem = this.TitleItems.FirstOrDefault<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (i => i.ProductId == promoItem.RentalShoppingCartItem.ProductId));
        if (shoppingCartTitleItem == null || shoppingCartTitleItem.Status != LineItemStatus.VendComplete)
          promotionItemList.Add(promoItem);
      }
      foreach (IPromotionItem promotionItem in promotionItemList)
        this.Promotion.PromotionItems.Remove(promotionItem);
      // Price is recomputed from the items that remain, so it reflects only the vended discs.
      this.Promotion.Price = this.Promotion.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
    }

    /// <summary>
    /// Created on first read with a reference to this cart, then kept for its life.
    /// </summary>
    public ITotals Totals
    {
      get
      {
        if (this._totals == null)
          this._totals = (ITotals) new Totals(this);
        return this._totals;
      }
    }

    /// <summary>
    /// A plain stored value. Nothing in this class reads or changes it.
    /// </summary>
    public OptInConfirmationStatus MarketingOptInConfirmationStatus { get; set; }

    /// <summary>
    /// TitleItems is a copy, but it holds the same item objects, so the change reaches the cart's
    /// items. The loyalty record stays in place; only its pending points become null.
    /// </summary>
    public void ClearLoyaltyPointsToBeEarned()
    {
      this.TitleItems.ForEach<IRentalShoppingCartTitleItem>((Action<IRentalShoppingCartTitleItem>) (x =>
      {
        if (x.LoyaltyPointsRecord == null)
          return;
        x.LoyaltyPointsRecord.PointsToBeEarned = new int?();
      }));
    }

    /// <summary>
    /// Removes the whole record. Afterwards RedeemableItems, ToBeRedeemedItems and
    /// TotalPointsToBeEarned treat every title as having none.
    /// </summary>
    public void ClearAllLoyaltyPointsRecords()
    {
      this.TitleItems.ForEach<IRentalShoppingCartTitleItem>((Action<IRentalShoppingCartTitleItem>) (x => x.LoyaltyPointsRecord = (ILoyaltyPointsRecord) null));
    }

    public IList<IRentalShoppingCartTitleItem> RedeemableItems
    {
      get
      {
        // Titles that can redeem and are not yet marked. A title marked ToBeRedeemed with
        // CanRedeem false appears in neither this list nor ToBeRedeemedItems, but
        // HasItemsToBeRedeemed still counts it.
        return (IList<IRentalShoppingCartTitleItem>) this.TitleItems.Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => (x.LoyaltyPointsRecord?.CanRedeem ?? false) && !x.LoyaltyPointsRecord.ToBeRedeemed)).ToList<IRentalShoppingCartTitleItem>();
      }
    }

    public IList<IRentalShoppingCartTitleItem> ToBeRedeemedItems
    {
      get
      {
        // Titles that can redeem and are already marked to be redeemed.
        return (IList<IRentalShoppingCartTitleItem>) this.TitleItems.Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => (x.LoyaltyPointsRecord?.CanRedeem ?? false) && x.LoyaltyPointsRecord.ToBeRedeemed)).ToList<IRentalShoppingCartTitleItem>();
      }
    }

    public int TotalPointsToBeEarned
    {
      get
      {
        // Titles being redeemed earn nothing, and titles with no pending value are skipped.
        // Example: pending values 10, null and 5, where the 5 is on a redeemed title, give 10.
        return this.TitleItems.Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x =>
        {
          ILoyaltyPointsRecord loyaltyPointsRecord = x.LoyaltyPointsRecord;
          bool hasPointsToBeEarned = loyaltyPointsRecord != null && loyaltyPointsRecord.PointsToBeEarned.HasValue;
          return hasPointsToBeEarned && !x.LoyaltyPointsRecord.ToBeRedeemed;
        })).Sum<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, int>) (x => x.LoyaltyPointsRecord.PointsToBeEarned.Value));
      }
    }

    public bool HasItemsToBeRedeemed
    {
      get
      {
        // Looks only at the ToBeRedeemed flag, not at CanRedeem.
        return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.LoyaltyPointsRecord?.ToBeRedeemed ?? false));
      }
    }

    public bool HasBraritoPlusFreeOneNightRentalSelected
    {
      get
      {
        // ValidateAndUpdatePromoCode clears the free one-night-rental promotion when this becomes
        // false.
        return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x != null && x.IsBraritoPlusFreeOneNightRental));
      }
    }

    /// <summary>
    /// Opt-ins are sent first and only when the feature is on and items exist. After that the
    /// session is abandoned and ended. A missing machine settings or marketing service skips the
    /// opt-in without error, and no callback is passed.
    /// </summary>
    public void Abandon(string reason)
    {
      if (Configuration.Configuration.Instance.ComingSoonOptInEnabled)
      {
        List<IOptInItem> optInItems = this.ComingSoonOptInInfo.OptInItems;
        if (optInItems != null && optInItems.Count > 0)
        {
          // The store ID setting must be numeric: a missing or non-numeric value makes long.Parse
          // throw before the session is abandoned.
          string str = ServiceLocator.Instance.GetService<IMachineSettingsStore>()?.GetValue<string>("Store", "ID");
          ServiceLocator.Instance.GetService<IMarketingServices>()?.KioskOptIn(long.Parse(str), optInItems, (RemoteServiceCallback) null);
        }
      }
      // ShoppingSession does a fresh lookup on each read, so Abandon and End each fetch the
      // session separately. If the lookup returns null, both steps are skipped.
      this.ShoppingSession?.Abandon(reason);
      this.ShoppingSession?.End();
    }

    public IServiceFee ServiceFee
    {
      get
      {
        // A default fee object is created on first read, so UpdateServiceFee always has an object
        // to write into.
        if (this._serviceFee == null)
          this._serviceFee = (IServiceFee) new Brarito.Rental.Services.ShoppingCart.ServiceFee();
        return this._serviceFee;
      }
      // A replaced fee object gets its amounts overwritten on the next UpdateServiceFee call.
      set
      {
        this._serviceFee = value;
      }
    }

    /// <summary>
    /// This is computed once on first read and cached, so later changes to the configuration or
    /// store fee are not seen by this cart.
    /// </summary>
    public bool ServiceFeeEnabled
    {
      get
      {
        if (!this._serviceFeeEnabled.HasValue)
        {
          Store store = ServiceLocator.Instance.GetService<IDataService>()?.GetStore();
          // Enabled needs the global setting on, a store returned by the data service, and a
          // positive store fee. A missing data service gives false, and that is cached.
          this._serviceFeeEnabled = new bool?(Configuration.Configuration.Instance.ServiceFeeEnabled && store != null && store.ServiceFee > 0M);
        }
        return this._serviceFeeEnabled.Value;
      }
    }

    private IShoppingSession ShoppingSession
    {
      get
      {
        // The session is looked up by the session ID string each time. A missing session service
        // gives null.
        return ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetSession(this.ShoppingSessionId.ToString());
      }
    }

    /// <summary>
    /// Writes PricingRecord, Price and TaxRate onto the item. If the pricing service is missing,
    /// only an error is logged, the item keeps whatever pricing it had, and AddTitleItem still adds
    /// it.
    /// </summary>
    private void SetRentalShoppingCartItemPricing(IRentalShoppingCartTitleItem rentalShoppingCartTitleItem, IPricingRecord pricingRecord)
    {
      IPricingService service = ServiceLocator.Instance.GetService<IPricingService>();
      if (service == null)
      {
        LogHelper.Instance.Log("RentalShoppingCart.SetRentalShoppingCartItemPricing - pricing service cannot be null", LogEntryType.Error);
      }
      else
      {
        if (rentalShoppingCartTitleItem.Action == RentalShoppingCartItemAction.Purchase)
        {
          // A purchase with no given record uses the title product's own purchase record.
          if (pricingRecord == null)
            pricingRecord = rentalShoppingCartTitleItem.TitleProduct.PurchasePriceRecord;
          // The pricing record is cloned, so the multi-disc zeroing below does not change the
          // shared record.
          rentalShoppingCartTitleItem.PricingRecord = pricingRecord.Clone();
          // The purchase price is the Purchase field of the cloned record.
          rentalShoppingCartTitleItem.Price = rentalShoppingCartTitleItem.PricingRecord.Purchase;
          // Tax rates come from the service in percent and are stored as fractions. For example,
          // 8.25 becomes 0.0825.
          if (rentalShoppingCartTitleItem.TitleType == TitleType.Digital)
            rentalShoppingCartTitleItem.TaxRate = service.GetDigitalPurchaseTaxRate() / 100M;
          else
            rentalShoppingCartTitleItem.TaxRate = service.GetPurchaseTaxRate() / 100M;
        }
        else
        {
          // Items that are neither purchase nor rent get no pricing, tax rate or price.
          if (rentalShoppingCartTitleItem.Action != RentalShoppingCartItemAction.Rent)
            return;
          // A rental with no given record asks the service for the one-day record of the product.
          if (pricingRecord == null)
            pricingRecord = service.GetOneDayProductPricingRecord(rentalShoppingCartTitleItem.TitleProduct.ProductId);
          // When no record is found, the error is logged and the item keeps no new pricing, price
          // or tax rate. AddTitleItem still adds it.
          if (pricingRecord == null)
          {
            LogHelper.Instance.Log(string.Format("RentalShoppingCart.SetRentalShoppingCartItemPricing - pricing record was not found for product ID {0}", rentalShoppingCartTitleItem.TitleProduct.ProductId), LogEntryType.Error);
          }
          else
          {
            rentalShoppingCartTitleItem.PricingRecord = pricingRecord.Clone();
            rentalShoppingCartTitleItem.TaxRate = service.GetRentalTaxRate() / 100M;
            if (rentalShoppingCartTitleItem.MultiDisc)
            {
              int? discNumber = rentalShoppingCartTitleItem.DiscNumber;
              int num = 1;
              // Discs after the first in a multi-disc title are free: every price field is zeroed,
              // so only disc 1 is charged.
              if (discNumber.GetValueOrDefault() > num & discNumber.HasValue)
              {
                rentalShoppingCartTitleItem.PricingRecord.InitialNight = 0.0M;
                rentalShoppingCartTitleItem.PricingRecord.ExtraNight = 0.0M;
                rentalShoppingCartTitleItem.PricingRecord.NonReturn = 0.0M;
                rentalShoppingCartTitleItem.PricingRecord.ExpirationPrice = 0.0M;
                rentalShoppingCartTitleItem.PricingRecord.DefaultInitialNightPrice = new Decimal?(0.0M);
                rentalShoppingCartTitleItem.PricingRecord.DefaultExtraNightPrice = new Decimal?(0.0M);
                rentalShoppingCartTitleItem.PricingRecord.PromoValue = 0.0M;
                rentalShoppingCartTitleItem.Price = 0.0M;
                return;
              }
            }
            // A rental's price is its first-night price from the cloned record.
            rentalShoppingCartTitleItem.Price = rentalShoppingCartTitleItem.PricingRecord.InitialNight;
          }
        }
      }
    }

    private RentalShoppingCartFilterCriteria GetPromoEligibleItemsFilterCriteria(RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      RentalShoppingCartFilterCriteria shoppingCartFilterCriteria1 = new RentalShoppingCartFilterCriteria();
      // With no filters given, this defaults to rentals and to excluding flash deals, multi-night
      // and restricted items. Loyalty-redeemed items are always excluded from promotions.
      shoppingCartFilterCriteria1.Action = (RentalShoppingCartItemAction?) (promotionFunctionFilters != null ? new RentalShoppingCartItemAction?(promotionFunctionFilters.Action) : new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rent));
      // A null Sequence, an Unknown title type and an Unknown family all mean no constraint in
      // GetTitleItemsByCriteria, so the promotion's campaign and product filters do the narrowing.
      shoppingCartFilterCriteria1.Sequence = new RentalShoppingCartItemSequence?();
      shoppingCartFilterCriteria1.TitleType = TitleType.Unknown;
      shoppingCartFilterCriteria1.TitleFamily = TitleFamily.Unknown;
      // HasTitles is read a second time at 902, since each ternary needs it.
      bool? hasTitles = this.Promotion?.CampaignTitles?.HasTitles;
      // Campaign titles act as an include list or an exclude list depending on Include, never
      // both.
      shoppingCartFilterCriteria1.IncludeProducts = hasTitles.GetValueOrDefault() && this.Promotion.CampaignTitles.Include ? this.Promotion.CampaignTitles.Titles : (List<long>) null;
      hasTitles = this.Promotion?.CampaignTitles?.HasTitles;
      shoppingCartFilterCriteria1.ExcludeProducts = hasTitles.GetValueOrDefault() && !this.Promotion.CampaignTitles.Include ? this.Promotion.CampaignTitles.Titles : (List<long>) null;
      // ProductTypeId and FormatIds come straight from the promotion. A null or zero ProductTypeId
      // and an empty FormatIds list leave items unfiltered.
      shoppingCartFilterCriteria1.ProductTypeId = this.Promotion?.ProductTypeId;
      shoppingCartFilterCriteria1.FormatIds = this.Promotion?.FormatIds;
      shoppingCartFilterCriteria1.IncludeLoyaltyRedeemedItems = false;
      // Multi-night priced items are left out unless the filters ask for them.
      shoppingCartFilterCriteria1.IncludeMultiNightPricedItems = promotionFunctionFilters?.IncludeMultiNightPricingItems ?? false;
      // With no filters given, flash deals are included.
      shoppingCartFilterCriteria1.IncludeFlashDeals = promotionFunctionFilters?.IncludeFlashDeals ?? true;
      // Discount-restricted full-value items are left out unless the filters ask for them.
      shoppingCartFilterCriteria1.IncludeDiscountRestrictionItems = promotionFunctionFilters?.IncludeDiscountRestrictionItems ?? false;
      return shoppingCartFilterCriteria1;
    }

    /// <summary>
    /// Used for DollarOff promotions that have campaign titles. Every eligible title gets its own
    /// discount, capped at its price. The cart is valid when at least one title is eligible, and
    /// Price is the sum of the item discounts.
    /// </summary>
    private IPromoCodeValidationInfo ValidateTitleSpecificPromo(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      // The sort uses the first-night price for AddToCart promotions and the purchase price
      // otherwise, with ties broken by ascending ProductId.
      List<IRentalShoppingCartTitleItem> list = this.GetTitleItemsByCriteria(this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters)).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => promotion.ActionCode != PromotionActionCode.AddToCart ? x.PricingRecord.Purchase : x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).ToList<IRentalShoppingCartTitleItem>();
      codeValidationInfo.IsCartValid = list.Any<IRentalShoppingCartTitleItem>();
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
      {
        decimal num;
        if (promotion.ActionCode != PromotionActionCode.AddToCart)
        {
          IPricingRecord pricingRecord = shoppingCartTitleItem?.PricingRecord;
          num = pricingRecord != null ? pricingRecord.Purchase : 0.0M;
        }
        else
        {
          IPricingRecord pricingRecord = shoppingCartTitleItem?.PricingRecord;
          num = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
        }
        PromotionItem promotionItem1 = new PromotionItem();
        promotionItem1.RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem;
        // Each eligible title is discounted by up to the promotion value, independently. For
        // example, 2.00 off two titles priced 1.50 and 3.00 gives 1.50 + 2.00.
        promotionItem1.PromotionAmount = Math.Min(promotion.OriginalPrice, num);
        PromotionItem promotionItem2 = promotionItem1;
        codeValidationInfo.PromotionItems.Add((IPromotionItem) promotionItem2);
        codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
      }
      codeValidationInfo.Price = codeValidationInfo.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
      return codeValidationInfo;
    }

    /// <summary>
    /// Returns a valid result with no items and a price of 0, because the sum over an empty list is
    /// 0. The caller does not copy these values onto an externally validated promotion.
    /// </summary>
    private IPromoCodeValidationInfo SetResultForExternallyValidatedPromo(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      codeValidationInfo.IsCartValid = true;
      codeValidationInfo.Price = codeValidationInfo.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
      return codeValidationInfo;
    }

    /// <summary>
    /// Used for DollarOff promotions without campaign titles. The eligible titles are sorted by
    /// price, highest first, with ties by ProductId, and OriginalPrice is the budget.
    /// </summary>
    private IPromoCodeValidationInfo ValidateFixedValuePromo(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      List<IRentalShoppingCartTitleItem> list = this.GetTitleItemsByCriteria(this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters)).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => promotion.ActionCode != PromotionActionCode.AddToCart ? x.PricingRecord.Purchase : x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).ToList<IRentalShoppingCartTitleItem>();
      // The cart is valid when any title is eligible, even when the budget is 0 and no title gets
      // a discount.
      codeValidationInfo.IsCartValid = list.Any<IRentalShoppingCartTitleItem>();
      // One fixed amount is spread over titles from the highest price down until it runs out. For
      // example, 2.00 over titles at 1.50 and 3.00 gives 1.50 to the 3.00 title and 0.50 to the
      // other.
      decimal num1 = promotion.OriginalPrice;
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
      {
        // Once the budget reaches 0, the remaining titles are neither qualifying items nor
        // promotion items.
        if (num1 > 0.0M)
        {
          decimal num2 = num1;
          decimal num3;
          if (promotion.ActionCode != PromotionActionCode.AddToCart)
          {
            IPricingRecord pricingRecord = shoppingCartTitleItem?.PricingRecord;
            num3 = pricingRecord != null ? pricingRecord.Purchase : 0.0M;
          }
          else
          {
            IPricingRecord pricingRecord = shoppingCartTitleItem?.PricingRecord;
            num3 = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
          }
          decimal num4 = Math.Min(num2, num3);
          PromotionItem promotionItem1 = new PromotionItem();
          promotionItem1.RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem;
          promotionItem1.PromotionAmount = num4;
          PromotionItem promotionItem2 = promotionItem1;
          codeValidationInfo.PromotionItems.Add((IPromotionItem) promotionItem2);
          codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
          num1 -= num4;
        }
      }
      codeValidationInfo.Price = codeValidationInfo.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
      return codeValidationInfo;
    }

    /// <summary>
    /// A thin wrapper that fixes the title type to DVD.
    /// </summary>
    private IPromoCodeValidationInfo ValidateFirstNightDvd(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      return this.ValidateFirstNightByTitleType(promotion, TitleType.DVD, promotionFunctionFilters);
    }

    /// <summary>
    /// A thin wrapper that fixes the title type to BluRay.
    /// </summary>
    private IPromoCodeValidationInfo ValidateFirstNightBluRay(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      return this.ValidateFirstNightByTitleType(promotion, TitleType.BluRay, promotionFunctionFilters);
    }

    /// <summary>
    /// Without a fallback, the highest first-night title of the given type is discounted by its
    /// whole first-night price. Example: DVDs at 1.75 and 2.00 give one promotion item on the 2.00
    /// DVD, with Price 2.00.
    /// </summary>
    private IPromoCodeValidationInfo ValidateFirstNightByTitleType(Brarito.Rental.Model.IPromotion promotion, TitleType titleType, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      RentalShoppingCartFilterCriteria filterCriteria = this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters);
      // Only the title type is narrowed. The other promotion filters from
      // GetPromoEligibleItemsFilterCriteria still apply.
      filterCriteria.TitleType = titleType;
      IRentalShoppingCartTitleItem shoppingCartTitleItem = this.GetTitleItemsByCriteria(filterCriteria).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).FirstOrDefault<IRentalShoppingCartTitleItem>();
      codeValidationInfo.IsCartValid = shoppingCartTitleItem != null;
      IPromoCodeValidationInfo codeValidationInfo1 = codeValidationInfo;
      decimal num1;
      if (shoppingCartTitleItem == null)
      {
        num1 = 0.0M;
      }
      else
      {
        IPricingRecord pricingRecord = shoppingCartTitleItem.PricingRecord;
        num1 = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
      }
      codeValidationInfo1.Price = num1;
      if (shoppingCartTitleItem != null)
      {
        codeValidationInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem,
          PromotionAmount = codeValidationInfo.Price
        });
        codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
      }
      // If no title of the requested format is in the cart, the product-type PromoValue for that
      // format is spread over any eligible rentals instead, highest price first.
      if ((promotion.Intent == PromotionIntentCode.FirstNightDvd || promotion.Intent == PromotionIntentCode.FirstNightBluRay) && shoppingCartTitleItem == null)
      {
        // Resetting to Unknown widens the lookup to any eligible rental while keeping the other
        // filters.
        filterCriteria.TitleType = TitleType.Unknown;
        List<IRentalShoppingCartTitleItem> list = this.GetTitleItemsByCriteria(filterCriteria).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).ToList<IRentalShoppingCartTitleItem>();
        IPricingService service = ServiceLocator.Instance.GetService<IPricingService>();
        // The active pricing record is preferred; the product-type record is the fallback.
        IPricingRecord pricingRecord1 = service?.GetActiveProductTypePricingRecord(TitleFamily.Video, titleType);
        if (pricingRecord1 == null)
          pricingRecord1 = service?.GetProductTypePricingRecord(TitleFamily.Video, titleType, true);
        // Validity is recomputed from the wider list, so a cart with no title of that type can
        // still be valid.
        codeValidationInfo.IsCartValid = list.Any<IRentalShoppingCartTitleItem>();
        // Example: a PromoValue of 1.50 over rentals at 2.00 and 1.00 gives 1.50 to the 2.00 item,
        // and nothing remains for the other.
        decimal num2 = pricingRecord1 != null ? pricingRecord1.PromoValue : 0.0M;
        foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem1 in list)
        {
          if (num2 > 0.0M)
          {
            decimal num3 = num2;
            IPricingRecord pricingRecord2 = shoppingCartTitleItem1?.PricingRecord;
            decimal num4 = pricingRecord2 != null ? pricingRecord2.InitialNight : 0.0M;
            decimal num5 = Math.Min(num3, num4);
            codeValidationInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
            {
              RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem1,
              PromotionAmount = num5
            });
            codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem1);
            num2 -= num5;
          }
        }
        codeValidationInfo.Price = codeValidationInfo.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
      }
      return codeValidationInfo;
    }

    /// <summary>
    /// Works like ValidateFirstNightByTitleType but narrows by the Game family instead of a title
    /// type.
    /// </summary>
    private IPromoCodeValidationInfo ValidateFirstNightGame(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      RentalShoppingCartFilterCriteria filterCriteria = this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters);
      filterCriteria.TitleFamily = TitleFamily.Game;
      IRentalShoppingCartTitleItem shoppingCartTitleItem = this.GetTitleItemsByCriteria(filterCriteria).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).FirstOrDefault<IRentalShoppingCartTitleItem>();
      codeValidationInfo.IsCartValid = shoppingCartTitleItem != null;
      IPromoCodeValidationInfo codeValidationInfo1 = codeValidationInfo;
      decimal num1;
      if (shoppingCartTitleItem == null)
      {
        num1 = 0.0M;
      }
      else
      {
        IPricingRecord pricingRecord = shoppingCartTitleItem.PricingRecord;
        num1 = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
      }
      codeValidationInfo1.Price = num1;
      if (shoppingCartTitleItem != null)
      {
        codeValidationInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem,
          PromotionAmount = codeValidationInfo.Price
        });
        codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
      }
      // Only FirstNightGame falls back to spreading the game PromoValue; DigitalPurchase uses the
      // single-item result as it is.
      if (promotion.Intent == PromotionIntentCode.FirstNightGame && shoppingCartTitleItem == null)
      {
        filterCriteria.TitleFamily = TitleFamily.Unknown;
        List<IRentalShoppingCartTitleItem> list = this.GetTitleItemsByCriteria(filterCriteria).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).ToList<IRentalShoppingCartTitleItem>();
        IPricingService service = ServiceLocator.Instance.GetService<IPricingService>();
        // The pricing records are looked up for the Game family with an Unknown title type, the
        // active record first.
        IPricingRecord pricingRecord1 = service?.GetActiveProductTypePricingRecord(TitleFamily.Game, TitleType.Unknown);
        if (pricingRecord1 == null)
          pricingRecord1 = service?.GetProductTypePricingRecord(TitleFamily.Game, TitleType.Unknown, true);
        // As in the DVD and BluRay fallback, validity comes from the wider list of any eligible
        // rental.
        codeValidationInfo.IsCartValid = list.Any<IRentalShoppingCartTitleItem>();
        decimal num2 = pricingRecord1 != null ? pricingRecord1.PromoValue : 0.0M;
        foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem1 in list)
        {
          if (num2 > 0.0M)
          {
            decimal num3 = num2;
            IPricingRecord pricingRecord2 = shoppingCartTitleItem1?.PricingRecord;
            decimal num4 = pricingRecord2 != null ? pricingRecord2.InitialNight : 0.0M;
            decimal num5 = Math.Min(num3, num4);
            codeValidationInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
            {
              RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem1,
              PromotionAmount = num5
            });
            codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem1);
            num2 -= num5;
          }
        }
        codeValidationInfo.Price = codeValidationInfo.PromotionItems.Sum<IPromotionItem>((Func<IPromotionItem, Decimal>) (x => x.PromotionAmount));
      }
      return codeValidationInfo;
    }

    /// <summary>
    /// Picks the single highest first-night eligible title of any type, with ties by ProductId. Its
    /// full first-night price is the discount, with no fallback.
    /// </summary>
    private IPromoCodeValidationInfo ValidateFirstNightFree(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      IRentalShoppingCartTitleItem shoppingCartTitleItem = this.GetTitleItemsByCriteria(this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters)).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).FirstOrDefault<IRentalShoppingCartTitleItem>();
      codeValidationInfo.IsCartValid = shoppingCartTitleItem != null;
      IPromoCodeValidationInfo codeValidationInfo1 = codeValidationInfo;
      decimal num1;
      if (shoppingCartTitleItem == null)
      {
        num1 = 0.0M;
      }
      else
      {
        IPricingRecord pricingRecord = shoppingCartTitleItem.PricingRecord;
        num1 = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
      }
      codeValidationInfo1.Price = num1;
      if (shoppingCartTitleItem != null)
      {
        codeValidationInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem,
          PromotionAmount = codeValidationInfo.Price
        });
        codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
      }
      return codeValidationInfo;
    }

    /// <summary>
    /// Same single-item selection as ValidateFirstNightFree, but only among items flagged for the
    /// free one-night rental.
    /// </summary>
    private IPromoCodeValidationInfo ValidateBraritoPlusFreeOneNightRental(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      RentalShoppingCartFilterCriteria filterCriteria = this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters);
      // Only items flagged for the free one-night rental qualify, and flash deals are allowed
      // whatever the filters say.
      filterCriteria.IncludeBraritoPlusFreeOneNightRentalItems = new bool?(true);
      filterCriteria.IncludeFlashDeals = true;
      // With the flag set to true, GetTitleItemsByCriteria keeps only flagged items, so an
      // unflagged cart gives an invalid result with Price 0.
      IRentalShoppingCartTitleItem shoppingCartTitleItem = this.GetTitleItemsByCriteria(filterCriteria).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).FirstOrDefault<IRentalShoppingCartTitleItem>();
      codeValidationInfo.IsCartValid = shoppingCartTitleItem != null;
      IPromoCodeValidationInfo codeValidationInfo1 = codeValidationInfo;
      decimal num1;
      if (shoppingCartTitleItem == null)
      {
        num1 = 0.0M;
      }
      else
      {
        IPricingRecord pricingRecord = shoppingCartTitleItem.PricingRecord;
        num1 = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
      }
      codeValidationInfo1.Price = num1;
      if (shoppingCartTitleItem != null)
      {
        codeValidationInfo.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem,
          PromotionAmount = codeValidationInfo.Price
        });
        codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
      }
      return codeValidationInfo;
    }

    /// <summary>
    /// Retries the validator with every combination of the three relaxed filters only to explain a
    /// failure; the first result is always the one returned, so a relaxed pass never makes the cart
    /// valid. The first relaxed filter that passes picks the message: flash deal alone, then
    /// multi-night alone, then discount restriction alone, then the pairs, then all three.
    /// </summary>
    private IPromoCodeValidationInfo ValidatePromoConsideringConditions(RentalShoppingCart.PromotionValidationFunction validationFunction, Brarito.Rental.Model.IPromotion promotion)
    {
      // The base filters come from PromotionFunctionFilters, which already sets IncludeFlashDeals
      // to true, so the flash-deal variants differ from the base run only when a validator
      // overrides that flag itself.
      IPromoCodeValidationInfo codeValidationInfo = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion));
      if (!codeValidationInfo.IsCartValid)
      {
        // The seven relaxed runs each rebuild their own lists. Only the title, message and reason
        // flags of the first result are changed from them.
        IPromoCodeValidationInfo codeValidationInfo1 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeFlashDeals = true
        });
        IPromoCodeValidationInfo codeValidationInfo2 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeMultiNightPricingItems = true
        });
        IPromoCodeValidationInfo codeValidationInfo3 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeDiscountRestrictionItems = true
        });
        IPromoCodeValidationInfo codeValidationInfo4 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeFlashDeals = true,
          IncludeMultiNightPricingItems = true
        });
        IPromoCodeValidationInfo codeValidationInfo5 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeFlashDeals = true,
          IncludeDiscountRestrictionItems = true
        });
        IPromoCodeValidationInfo codeValidationInfo6 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeMultiNightPricingItems = true,
          IncludeDiscountRestrictionItems = true
        });
        IPromoCodeValidationInfo codeValidationInfo7 = validationFunction(promotion, new RentalShoppingCart.PromotionFunctionFilters(promotion)
        {
          IncludeFlashDeals = true,
          IncludeMultiNightPricingItems = true,
          IncludeDiscountRestrictionItems = true
        });
        // The flash-deal branches set both title and message from resources. The multi-night and
        // discount-restriction branches set only a title and null the message.
        if (codeValidationInfo1.IsCartValid)
        {
          // SetCurrentUICulture is called before each resource read here.
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_title;
          codeValidationInfo.Message = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_message;
          codeValidationInfo.IsCartInvalidBecauseOfFlashDeal = true;
        }
        else if (codeValidationInfo2.IsCartValid)
        {
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items;
          codeValidationInfo.Message = (string) null;
          codeValidationInfo.IsCartInvalidBecauseOfMultiNightPricing = true;
        }
        else if (codeValidationInfo3.IsCartValid)
        {
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items;
          codeValidationInfo.Message = (string) null;
          codeValidationInfo.IsCartInvalidBecauseOfDiscountRestriction = true;
        }
        else if (codeValidationInfo4.IsCartValid)
        {
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_title;
          codeValidationInfo.Message = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_message;
          codeValidationInfo.IsCartInvalidBecauseOfFlashDeal = true;
          codeValidationInfo.IsCartInvalidBecauseOfMultiNightPricing = true;
        }
        else if (codeValidationInfo5.IsCartValid)
        {
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_title;
          codeValidationInfo.Message = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_message;
          codeValidationInfo.IsCartInvalidBecauseOfFlashDeal = true;
          codeValidationInfo.IsCartInvalidBecauseOfDiscountRestriction = true;
        }
        else if (codeValidationInfo6.IsCartValid)
        {
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items;
          codeValidationInfo.Message = (string) null;
          codeValidationInfo.IsCartInvalidBecauseOfMultiNightPricing = true;
          codeValidationInfo.IsCartInvalidBecauseOfDiscountRestriction = true;
        }
        else if (codeValidationInfo7.IsCartValid)
        {
          OrchestrationService.SetCurrentUICulture();
          codeValidationInfo.Title = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_title;
          codeValidationInfo.Message = Brarito.Rental.UI.Properties.Resources.promo_code_error_invalid_cart_items_flash_deal_message;
          codeValidationInfo.IsCartInvalidBecauseOfFlashDeal = true;
          codeValidationInfo.IsCartInvalidBecauseOfMultiNightPricing = true;
          codeValidationInfo.IsCartInvalidBecauseOfDiscountRestriction = true;
        }
      }
      return codeValidationInfo;
    }

    /// <summary>
    /// Used for Flat promotions. Every eligible title is discounted by Percent of its price, so the
    /// cart is valid with any eligible title. An empty cart gives Price 0 and no items.
    /// </summary>
    private IPromoCodeValidationInfo ValidatePercentOffPromo(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      IPromoCodeValidationInfo codeValidationInfo = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      List<IRentalShoppingCartTitleItem> list = this.GetTitleItemsByCriteria(this.GetPromoEligibleItemsFilterCriteria(promotionFunctionFilters)).ToList<IRentalShoppingCartTitleItem>();
      // A null pricing record counts as 0, so it adds nothing to the total and gets a 0 discount.
      decimal num1 = list.Sum<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, Decimal>) (x =>
      {
        decimal? nullable = promotion.ActionCode != PromotionActionCode.AddToCart ? x.PricingRecord?.Purchase : x.PricingRecord?.InitialNight;
        return nullable.GetValueOrDefault();
      }));
      // Each amount is rounded to cents, with halves rounded away from zero, so the per-item
      // discounts can add up to a different total than the discount on the summed price. For
      // example, at 10% on 1.25 + 1.25, each item gets 0.13, which is 0.26, while the total is
      // 0.25.
      Func<Decimal, Decimal> func = (Func<Decimal, Decimal>) (originalValue => Math.Round(originalValue * (promotion?.Percent ?? 0.0M), 2, MidpointRounding.AwayFromZero));
      // Price is the discount on the summed base, not the sum of the per-item discounts.
      decimal num2 = func(num1);
      decimal num3 = 0.0M;
      codeValidationInfo.IsCartValid = list.Any<IRentalShoppingCartTitleItem>();
      codeValidationInfo.Price = num2;
      // This copies the cart's current Promotion.Percent, not the promotion argument, though the
      // callers in this class pass the same object.
      codeValidationInfo.Percent = this.Promotion.Percent;
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in list)
      {
        PromotionItem promotionItem1 = new PromotionItem()
        {
          RentalShoppingCartItem = (IRentalShoppingCartItem) shoppingCartTitleItem
        };
        Func<Decimal, Decimal> f = func;
        decimal num4;
        if (promotion.ActionCode != PromotionActionCode.AddToCart)
        {
          IPricingRecord pricingRecord = shoppingCartTitleItem?.PricingRecord;
          num4 = pricingRecord != null ? pricingRecord.Purchase : 0.0M;
        }
        else
        {
          IPricingRecord pricingRecord = shoppingCartTitleItem?.PricingRecord;
          num4 = pricingRecord != null ? pricingRecord.InitialNight : 0.0M;
        }
        decimal num5 = f(num4);
        promotionItem1.PromotionAmount = num5;
        PromotionItem promotionItem2 = promotionItem1;
        codeValidationInfo.PromotionItems.Add((IPromotionItem) promotionItem2);
        codeValidationInfo.QualifyingItems.Add(shoppingCartTitleItem);
        num3 += promotionItem2.PromotionAmount;
      }
      // The rounding difference is added to the first item so the item amounts add up exactly to
      // Price. In the example above, the first item becomes 0.12.
      if (codeValidationInfo.PromotionItems != null && codeValidationInfo.PromotionItems.Count >= 1)
      {
        // The difference can be negative, as in the example above, or positive. It is always
        // applied to the first item, which is the first eligible title in cart order.
        decimal num6 = num2 - num3;
        codeValidationInfo.PromotionItems[0].PromotionAmount += num6;
      }
      return codeValidationInfo;
    }

    private IPromoCodeValidationInfo ValidateRxGxPromo(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters)
    {
      // When the guard fails, this empty result is returned with no title or message.
      IPromoCodeValidationInfo result = (IPromoCodeValidationInfo) new PromoCodeValidationInfo();
      // A zero quantity or a missing format leaves the result invalid, with no items and a price
      // of zero.
      if (promotion.RentQuantity != (byte) 0 && promotion.RentFormat.HasValue && promotion.GetQuantity != (byte) 0 && promotion.GetFormat.HasValue)
      {
        // These are the "rent" items: the top RentQuantity rentals of RentFormat. When the rent
        // format is Any and the get format is specific, the sort puts items of the get type last.
        // That leaves them free to be chosen as "get" items, which is the discounted side.
        List<IRentalShoppingCartTitleItem> rentItems = this.GetTitleItemsByCriteria(new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rent), new RentalShoppingCartItemSequence?(), this.GetTitleTypeFromPromotionFormat(promotion.RentFormat.Value), this.GetTitleFamilyFromPromotionFormat(promotion.RentFormat.Value), (List<long>) null, (List<long>) null, (List<TitleType>) null, new int?(), (List<int>) null, false, true, false, new bool?(false), false).OrderBy<IRentalShoppingCartTitleItem, bool>((Func<IRentalShoppingCartTitleItem, bool>) (x => promotion.RentFormat == PromotionRentFormat.Any && promotion.GetFormat != PromotionGetFormat.Any && this.GetTitleTypeFromPromotionFormat(promotion.GetFormat.Value) == x.TitleType)).ThenByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenByDescending<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).Take<IRentalShoppingCartTitleItem>((int) promotion.RentQuantity).ToList<IRentalShoppingCartTitleItem>();
        // The "get" items are taken from rentals not already chosen as rent items, highest
        // first-night price first. Only these get items are discounted, each by its full
        // InitialNight.
        List<IRentalShoppingCartTitleItem> cartTitleItemList1 = this.GetTitleItemsByCriteria(new RentalShoppingCartItemAction?(RentalShoppingCartItemAction.Rent), new RentalShoppingCartItemSequence?(), this.GetTitleTypeFromPromotionFormat(promotion.GetFormat.Value), this.GetTitleFamilyFromPromotionFormat(promotion.GetFormat.Value), (List<long>) null, (List<long>) null, (List<TitleType>) null, new int?(), (List<int>) null, false, true, false, new bool?(false), false).Where<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => !rentItems.Contains(x))).OrderByDescending<IRentalShoppingCartTitleItem, Decimal>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)).ThenBy<IRentalShoppingCartTitleItem, long>((Func<IRentalShoppingCartTitleItem, long>) (x => x.ProductId)).Take<IRentalShoppingCartTitleItem>((int) promotion.GetQuantity).ToList<IRentalShoppingCartTitleItem>();
        // Both lookups above pass rentals only, exclude multi-night priced, loyalty-redeemed, free
        // one-night-rental and restricted full-value items, and allow flash deals. The positional
        // arguments follow the parameter order of GetTitleItemsByCriteria. The combined list is
        // used only for counting by format.
        List<IRentalShoppingCartTitleItem> cartTitleItemList2 = new List<IRentalShoppingCartTitleItem>();
        cartTitleItemList2.AddRange((IEnumerable<IRentalShoppingCartTitleItem>) cartTitleItemList1);
        cartTitleItemList2.AddRange((IEnumerable<IRentalShoppingCartTitleItem>) rentItems);
        // Each count required per format is the rent quantity plus the get quantity when both name
        // that format. For example, with Rent 2 DVD and Get 1 DVD, 3 DVDs are required.
        int num1 = this.RxGxGetRequiredCount("Dvd", promotion.RentQuantity, promotion.RentFormat.Value, promotion.GetQuantity, promotion.GetFormat.Value);
        // Each per-format shortfall is never negative. Example: Rent 2 DVD and Get 1 DVD with two
        // DVDs chosen needs 3, so 1 DVD is still missing.
        int num2 = Math.Max(num1 - cartTitleItemList2.Count<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.TitleType == TitleType.DVD)), 0);
        int num3 = this.RxGxGetRequiredCount("BluRay", promotion.RentQuantity, promotion.RentFormat.Value, promotion.GetQuantity, promotion.GetFormat.Value);
        int num4 = Math.Max(num3 - cartTitleItemList2.Count<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.TitleType == TitleType.BluRay)), 0);
        int num5 = this.RxGxGetRequiredCount("FourKUhd", promotion.RentQuantity, promotion.RentFormat.Value, promotion.GetQuantity, promotion.GetFormat.Value);
        int num6 = Math.Max(num5 - cartTitleItemList2.Count<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.TitleType == TitleType.FourKUhd)), 0);
        int num7 = this.RxGxGetRequiredCount("Game", promotion.RentQuantity, promotion.RentFormat.Value, promotion.GetQuantity, promotion.GetFormat.Value);
        int num8 = Math.Max(num7 - cartTitleItemList2.Count<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x.TitleFamily == TitleFamily.Game)), 0);
        // "Any" items left to find: the Any requirement, plus the items all formats need, minus
        // the formats still short, minus the items chosen. For example, with Rent 1 DVD and Get 1
        // Any, choosing 2 DVDs leaves 1+1+0-0-2=0.
        int num9 = Math.Max(this.RxGxGetRequiredCount("Any", promotion.RentQuantity, promotion.RentFormat.Value, promotion.GetQuantity, promotion.GetFormat.Value) + num1 + num3 + num5 + num7 - num2 - num4 - num6 - num8 - cartTitleItemList2.Count<IRentalShoppingCartTitleItem>(), 0);
        // The cart is valid only when no format and no Any slot is short.
        bool flag = num2 == 0 && num4 == 0 && num6 == 0 && num8 == 0 && num9 == 0;
        result.IsCartValid = flag;
        // Only the get items are discounted. Example: Rent 1 DVD and Get 1 DVD with DVDs at 2.00
        // and 1.50 makes the 2.00 DVD the rent item and the 1.50 DVD the get item, so Price is
        // 1.50.
        result.Price = flag ? cartTitleItemList1.Sum<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, Decimal>) (x => x.PricingRecord.InitialNight)) : 0.0M;
        // The title is built for every evaluated Rxgx promotion, valid or not.
        result.Title = this.RxGxGetTitle((int) promotion.RentQuantity, promotion.RentFormat.Value, (int) promotion.GetQuantity, promotion.GetFormat.Value);
        // The message is empty when nothing is short, and lists the missing counts otherwise.
        result.Message = this.RxGxGetMessage(num2, num4, num6, num8, num9);
        // Rent items become qualifying items and get items become promotion items. After the
        // caller copies them, only the get items carry a discount.
        rentItems.ForEach((Action<IRentalShoppingCartTitleItem>) (x => result.QualifyingItems.Add(x)));
        cartTitleItemList1.ForEach((Action<IRentalShoppingCartTitleItem>) (x => result.PromotionItems.Add((IPromotionItem) new PromotionItem()
        {
          RentalShoppingCartItem = (IRentalShoppingCartItem) x,
          PromotionAmount = x.PricingRecord.InitialNight
        })));
      }
      return result;
    }

    /// <summary>
    /// Only Game maps to a family. Every other format gives Unknown, which means no family filter.
    /// </summary>
    private TitleFamily GetTitleFamilyFromPromotionFormat(PromotionRentFormat rentFormat)
    {
      if (rentFormat == PromotionRentFormat.Game)
        return TitleFamily.Game;
      return TitleFamily.Unknown;
    }

    /// <summary>
    /// Same mapping for the get side.
    /// </summary>
    private TitleFamily GetTitleFamilyFromPromotionFormat(PromotionGetFormat getFormat)
    {
      if (getFormat == PromotionGetFormat.Game)
        return TitleFamily.Game;
      return TitleFamily.Unknown;
    }

    /// <summary>
    /// Game and Any map to Unknown, which means no title-type filter. A Game lookup is therefore
    /// narrowed by family only.
    /// </summary>
    private TitleType GetTitleTypeFromPromotionFormat(PromotionRentFormat rentFormat)
    {
      switch (rentFormat)
      {
        case PromotionRentFormat.Dvd:
          return TitleType.DVD;
        case PromotionRentFormat.BluRay:
          return TitleType.BluRay;
        case PromotionRentFormat.FourKUhd:
          return TitleType.FourKUhd;
        default:
          return TitleType.Unknown;
      }
    }

    /// <summary>
    /// Same mapping for the get side.
    /// </summary>
    private TitleType GetTitleTypeFromPromotionFormat(PromotionGetFormat getFormat)
    {
      switch (getFormat)
      {
        case PromotionGetFormat.Dvd:
          return TitleType.DVD;
        case PromotionGetFormat.BluRay:
          return TitleType.BluRay;
        case PromotionGetFormat.FourKUhd:
          return TitleType.FourKUhd;
        default:
          return TitleType.Unknown;
      }
    }

    /// <summary>
    /// Each format still short becomes "count name", with an s added when the count is above one,
    /// and the parts are joined with the localized "and". Example: 1 DVD and 2 other items short
    /// give the DVD part and the other-item part joined, inside the promo_code_rxgx_message format.
    /// </summary>
    private string RxGxGetMessage(int dvdsRemaining, int bluRaysRemaining, int fourKUhdsRemaining, int gamesRemaining, int anyRemaining)
    {
      // Nothing is short when every count is zero or below, and then the empty string is returned.
      string empty = string.Empty;
      if (dvdsRemaining > 0 || bluRaysRemaining > 0 || fourKUhdsRemaining > 0 || gamesRemaining > 0 || anyRemaining > 0)
      {
        string rxgxMessage = Brarito.Rental.UI.Properties.Resources.promo_code_rxgx_message;
        List<string> conditions = new List<string>();
        Action<int, string> action = (Action<int, string>) ((amountRemaining, format) =>
        {
          if (amountRemaining > 0)
            conditions.Add(string.Format("{0} {1}{2}", amountRemaining, format, amountRemaining > 1 ? "s" : ""));
        });
        action(dvdsRemaining, Brarito.Rental.UI.Properties.Resources.dvd);
        action(bluRaysRemaining, Brarito.Rental.UI.Properties.Resources.blu_ray);
        action(fourKUhdsRemaining, Brarito.Rental.UI.Properties.Resources._4k_uhd);
        action(gamesRemaining, Brarito.Rental.UI.Properties.Resources.game);
        action(anyRemaining, Brarito.Rental.UI.Properties.Resources.other_item);
        // The joined conditions fill the first placeholder of the message resource.
        empty = string.Format(rxgxMessage, string.Join(string.Format(" {0} ", Brarito.Rental.UI.Properties.Resources.and), (IEnumerable<string>) conditions));
      }
      return empty;
    }

    private string RxGxGetTitle(int rentQuantity, PromotionRentFormat rentFormat, int getQuantity, PromotionGetFormat getFormat)
    {
      // The title resource is formatted with the rent quantity, the rent format text, the get
      // quantity and the get format text, in that order.
      string rxgxTitle = Brarito.Rental.UI.Properties.Resources.promo_code_rxgx_title;
      string str1 = string.Empty;
      switch (rentFormat)
      {
        case PromotionRentFormat.Dvd:
          str1 = Brarito.Rental.UI.Properties.Resources.dvd;
          break;
        case PromotionRentFormat.BluRay:
          str1 = Brarito.Rental.UI.Properties.Resources.blu_ray;
          break;
        case PromotionRentFormat.FourKUhd:
          str1 = Brarito.Rental.UI.Properties.Resources._4k_uhd;
          break;
        case PromotionRentFormat.Game:
          str1 = Brarito.Rental.UI.Properties.Resources.game;
          break;
        case PromotionRentFormat.Any:
          str1 = Brarito.Rental.UI.Properties.Resources.any;
          break;
        default:
          str1 = string.Empty;
          break;
      }
      // Plurals are made by appending "s", except for Any, which is never pluralized.
      if (rentQuantity > 1 && rentFormat != PromotionRentFormat.Any)
        str1 = string.Format("{0}s", str1);
      string str2 = string.Empty;
      switch (getFormat)
      {
        case PromotionGetFormat.Dvd:
          str2 = Brarito.Rental.UI.Properties.Resources.dvd;
          break;
        case PromotionGetFormat.BluRay:
          str2 = Brarito.Rental.UI.Properties.Resources.blu_ray;
          break;
        case PromotionGetFormat.FourKUhd:
          str2 = Brarito.Rental.UI.Properties.Resources._4k_uhd;
          break;
        case PromotionGetFormat.Game:
          str2 = Brarito.Rental.UI.Properties.Resources.game;
          break;
        case PromotionGetFormat.Any:
          str2 = Brarito.Rental.UI.Properties.Resources.any;
          break;
        default:
          str2 = string.Empty;
          break;
      }
      // The same plural rule applies to the get side.
      if (getQuantity > 1 && getFormat != PromotionGetFormat.Any)
        str2 = string.Format("{0}s", str2);
      return string.Format(rxgxTitle, rentQuantity, str1, getQuantity, str2);
    }

    private int RxGxGetRequiredCount(string format, byte rentQuantity, PromotionRentFormat rentFormat, byte getQuantity, PromotionGetFormat getFormat)
    {
      // Example: "Dvd" with Rent 2 Dvd and Get 1 Any gives 2; with Get 1 Dvd it gives 3.
      int num = 0;
      // This compares against the enum names, so the literals passed in ("Dvd", "BluRay",
      // "FourKUhd", "Game", "Any") have to stay identical to the PromotionRentFormat and
      // PromotionGetFormat member names.
      if (format == rentFormat.ToString())
        num += (int) rentQuantity;
      if (format == getFormat.ToString())
        num += (int) getQuantity;
      return num;
    }

    /// <summary>
    /// An item is held back only when it has a discount restriction and the promotion would cover
    /// its whole price. That means a fixed value at least the item price, 100%, or a first-night
    /// intent.
    /// </summary>
    private bool IsDiscountRestrictionAndFullValuePromotion(IRentalShoppingCartTitleItem rentalShoppingCartTitleItem)
    {
      // A null item or product, or a restriction equal to the enum's default value, counts as no
      // restriction.
      DiscountRestriction? discountRestriction = rentalShoppingCartTitleItem?.TitleProduct?.DiscountRestriction;
      bool hasDiscountRestriction = discountRestriction.GetValueOrDefault() != default (DiscountRestriction);
      // With no promotion, OriginalPrice counts as 0, so only an item priced at 0 or less counts
      // as full value. Example: an OriginalPrice of 2.00 against an item price of 1.50 is full
      // value.
      bool isFullValuePromotion = (this.Promotion?.OriginalPrice ?? 0.0M) >= (rentalShoppingCartTitleItem != null ? ((IBaseRentalShoppingCartItem) rentalShoppingCartTitleItem).Price : 0.0M)
        || this.Promotion?.OriginalPercent == 1M
        || this.Promotion?.Intent == PromotionIntentCode.FirstNightDvd
        || this.Promotion?.Intent == PromotionIntentCode.FirstNightBluRay
        || this.Promotion?.Intent == PromotionIntentCode.FirstNightFree;
      return hasDiscountRestriction & isFullValuePromotion;
    }

    /// <summary>
    /// Set by callers when an in-cart offer is presented. Validation resets it when the free or
    /// rent-two offer stops qualifying, and while it is true, BaseAddItem marks new items
    /// Promotional.
    /// </summary>
    public bool InCartPromoOfferMade { get; set; }

    /// <summary>
    /// Set by callers when the shopper declines. The rent-two reset in ValidateAndUpdatePromoCode
    /// clears it.
    /// </summary>
    public bool InCartPromoOfferCancel { get; set; }

    /// <summary>
    /// Example: made true and cancelled true gives false, so validation treats the offer as not
    /// accepted and runs the intent checks.
    /// </summary>
    public bool InCartPromoOfferAccepted
    {
      get
      {
        return this.InCartPromoOfferMade && !this.InCartPromoOfferCancel;
      }
    }

    /// <summary>
    /// A plain flag. Nothing in this class reads it.
    /// </summary>
    public bool InCartDoNotShow { get; set; }

    /// <summary>
    /// Backed by _inCartTitleMarketing, which starts false.
    /// </summary>
    public bool InCartTitleMarketing
    {
      get
      {
        return this._inCartTitleMarketing;
      }
      set
      {
        this._inCartTitleMarketing = value;
      }
    }

    /// <summary>
    /// Set by callers once recommendations are shown. PickupRecommendationsSelected depends on it.
    /// </summary>
    public bool PickupRecommendationsShown { get; set; }

    /// <summary>
    /// True only after recommendations were shown and at least one title came from a promo or offer
    /// source.
    /// </summary>
    public bool PickupRecommendationsSelected
    {
      get
      {
        if (this.PickupRecommendationsShown)
          return this.TitleItems.Any<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (i => i.SourceType == ItemSourceType.PromoOrOffer));
        return false;
      }
    }

    /// <summary>
    /// Unpacks the criteria object into the positional overload, with arguments in the same order
    /// as its parameters.
    /// </summary>
    public List<IRentalShoppingCartTitleItem> GetTitleItemsByCriteria(IRentalShoppingCartFilterCriteria filterCriteria)
    {
      return this.GetTitleItemsByCriteria(filterCriteria.Action, filterCriteria.Sequence, filterCriteria.TitleType, filterCriteria.TitleFamily, filterCriteria.IncludeProducts, filterCriteria.ExcludeProducts, filterCriteria.ProductTypes, filterCriteria.ProductTypeId, filterCriteria.FormatIds, filterCriteria.IncludeMultiNightPricedItems, filterCriteria.IncludeFlashDeals, filterCriteria.IncludeLoyaltyRedeemedItems, filterCriteria.IncludeBraritoPlusFreeOneNightRentalItems, filterCriteria.IncludeDiscountRestrictionItems);
    }

    /// <summary>
    /// Walks the title items in cart order and keeps an item only if it passes every filter. A null
    /// or empty list argument, an Unknown type or family, or a null action or sequence leaves that
    /// filter off.
    /// </summary>
    public List<IRentalShoppingCartTitleItem> GetTitleItemsByCriteria(RentalShoppingCartItemAction? action, RentalShoppingCartItemSequence? sequence, TitleType titleType, TitleFamily titleFamily, List<long> includeProducts, List<long> excludeProducts, List<TitleType> productTypes, int? productTypeId, List<int> formatIds, bool includeMultiNightPricedItems, bool includeFlashDeals, bool includeLoyaltyRedeemedItems, bool? includeBraritoPlusFreeOnNightRentalItems, bool includeDiscountRestrictionItems)
    {
      // The result is a new list, so callers can sort or change it without affecting the cart.
      List<IRentalShoppingCartTitleItem> shoppingCartTitleItemList = new List<IRentalShoppingCartTitleItem>();
      foreach (IRentalShoppingCartTitleItem shoppingCartTitleItem in (IEnumerable<IRentalShoppingCartTitleItem>) this.TitleItems)
      {
        RentalShoppingCartItemAction? nullable1;
        if (action.HasValue)
        {
          RentalShoppingCartItemAction action1 = shoppingCartTitleItem.Action;
          nullable1 = action;
          // The lifted comparison means a null action never reaches this test, because the
          // HasValue check above skips it.
          if (!(action1 == nullable1.GetValueOrDefault() & nullable1.HasValue))
            continue;
        }
        if (sequence.HasValue)
        {
          RentalShoppingCartItemSequence sequence1 = shoppingCartTitleItem.Sequence;
          RentalShoppingCartItemSequence? nullable2 = sequence;
          if (!(sequence1 == nullable2.GetValueOrDefault() & nullable2.HasValue))
            continue;
        }
        // Unknown is a wildcard for both type and family, which is how the format mappers turn Any
        // into no constraint.
        if (titleType == TitleType.Unknown || shoppingCartTitleItem.TitleType == titleType)
        {
          if (titleFamily == TitleFamily.Unknown || shoppingCartTitleItem.TitleFamily == titleFamily)
          {
            // An empty or null list means no constraint for every list filter here.
            if (includeProducts == null || includeProducts.Count == 0 || includeProducts.Contains(shoppingCartTitleItem.ProductId))
            {
              if (excludeProducts == null || excludeProducts.Count == 0 || !excludeProducts.Contains(shoppingCartTitleItem.ProductId))
              {
                if (productTypes == null || productTypes.Count == 0 || productTypes.Contains(shoppingCartTitleItem.TitleType))
                {
                  int? nullable2;
                  if (productTypeId.HasValue)
                  {
                    nullable2 = productTypeId;
                    int num1 = 0;
                    // A ProductTypeId of 0 is treated like null and does not filter; any other
                    // value is compared as a TitleFamily.
                    if (!(nullable2.GetValueOrDefault() == num1 & nullable2.HasValue))
                    {
                      TitleFamily titleFamily1 = shoppingCartTitleItem.TitleFamily;
                      nullable2 = productTypeId;
                      int num2 = nullable2.GetValueOrDefault();
                      if (!(titleFamily1 == (TitleFamily) num2 & nullable2.HasValue))
                        continue;
                    }
                  }
                  // FormatIds are compared with the item's TitleType as an int.
                  if (formatIds == null || formatIds.Count == 0 || formatIds.Contains((int) shoppingCartTitleItem.TitleType))
                  {
                    // Only disc 1 of a multi-disc title can qualify, because the later discs are
                    // priced at zero.
                    nullable2 = shoppingCartTitleItem.DiscNumber;
                    if (nullable2.HasValue)
                    {
                      nullable2 = shoppingCartTitleItem.DiscNumber;
                      int num = 1;
                      if (!(nullable2.GetValueOrDefault() == num & nullable2.HasValue))
                        continue;
                    }
                    // The multi-night and flash-deal exclusions apply only when the action filter
                    // is not Purchase, including when it is null.
                    if (action != RentalShoppingCartItemAction.Purchase)
                    {
                      // A null multi-night flag counts as not multi-night.
                      if (!includeMultiNightPricedItems)
                      {
                        bool? isMultiNightPrice = shoppingCartTitleItem?.PricingRecord?.IsMultiNightPrice;
                        if (isMultiNightPrice.GetValueOrDefault())
                          continue;
                      }
                      if (!includeFlashDeals && shoppingCartTitleItem.HasDeal)
                        continue;
                    }
                    // A null loyalty record or flag counts as not being redeemed.
                    if (!includeLoyaltyRedeemedItems)
                    {
                      bool? toBeRedeemed = shoppingCartTitleItem?.LoyaltyPointsRecord?.ToBeRedeemed;
                      if (toBeRedeemed.GetValueOrDefault())
                        continue;
                    }
                    // A null value ignores the free-rental flag; true or false requires the item's
                    // flag to match.
                    if (includeBraritoPlusFreeOnNightRentalItems.HasValue)
                    {
                      bool isFreeOneNightRental = shoppingCartTitleItem != null && shoppingCartTitleItem.IsBraritoPlusFreeOneNightRental;
                      if (includeBraritoPlusFreeOnNightRentalItems.Value != isFreeOneNightRental)
                        continue;
                    }
                    // The restriction test reads the current Promotion, so the same item can pass
                    // or fail depending on the promotion's price, percent and intent.
                    if (!includeDiscountRestrictionItems && this.IsDiscountRestrictionAndFullValuePromotion(shoppingCartTitleItem))
                      continue;
                    // After vend, only items whose vend completed are returned.
                    if (!this._isAfterVend || shoppingCartTitleItem.Status == LineItemStatus.VendComplete)
                      shoppingCartTitleItemList.Add(shoppingCartTitleItem);
                  }
                }
              }
            }
          }
        }
      }
      // May be empty; validators treat an empty list as an invalid cart.
      return shoppingCartTitleItemList;
    }

    /// <summary>
    /// The items are re-added under the same session ID and keep their pricing records, but they
    /// are cloned again on add. The promotion state, the fee override and the loyalty flags on the
    /// cart itself are not copied, and subscriptions are dropped.
    /// </summary>
    public IRentalShoppingCart ShallowClone()
    {
      // The copy starts with the same session ID and the current default fee and tax rate.
      RentalShoppingCart shoppingCart = new RentalShoppingCart(this.ShoppingSessionId, this._defaultServiceFee, this._defaultServiceFeeTaxRate);
      foreach (IRentalShoppingCartTitleItem titleItem in (IEnumerable<IRentalShoppingCartTitleItem>) this.TitleItems)
      {
        // The same item objects are added, so both carts hold them, and repricing during the add
        // writes to those shared objects. Each add also runs promotion validation against the
        // shared PromotionService, which can rebuild the promotion's item lists from the copy's
        // items.
        shoppingCart.AddTitleItem(titleItem, titleItem.PricingRecord);
      }
      return (IRentalShoppingCart) shoppingCart;
    }

    /// <summary>
    /// The signature shared by every validator that ValidatePromoConsideringConditions can retry
    /// with relaxed filters.
    /// </summary>
    private delegate IPromoCodeValidationInfo PromotionValidationFunction(Brarito.Rental.Model.IPromotion promotion, RentalShoppingCart.PromotionFunctionFilters promotionFunctionFilters);

    /// <summary>
    /// Per-run filter settings passed to validators. GetPromoEligibleItemsFilterCriteria copies
    /// them into a criteria object.
    /// </summary>
    private class PromotionFunctionFilters
    {
      public PromotionFunctionFilters(Brarito.Rental.Model.IPromotion promotion)
      {
        // A null promotion defaults to rentals; otherwise the promotion's own cart item action is
        // used.
        this.Action = promotion != null ? promotion.CartItemAction : RentalShoppingCartItemAction.Rent;
        // Flash deals are included from the start, so a relaxed run that only sets this flag to
        // true changes nothing.
        this.IncludeFlashDeals = true;
        // Discount-restricted items are included by default only when the promotion allows a full
        // discount.
        this.IncludeDiscountRestrictionItems = promotion == null || promotion.AllowFullDiscount;
      }

      /// <summary>
      /// Defaults to false, so multi-night priced items are left out unless a relaxed run sets it.
      /// </summary>
      public bool IncludeMultiNightPricingItems { get; set; }

      public bool IncludeFlashDeals { get; set; }

      public bool IncludeDiscountRestrictionItems { get; set; }

      /// <summary>
      /// GetTitleItemsByCriteria skips the multi-night and flash-deal exclusions when this is
      /// Purchase.
      /// </summary>
      public RentalShoppingCartItemAction Action { get; set; }
    }
  }
}
