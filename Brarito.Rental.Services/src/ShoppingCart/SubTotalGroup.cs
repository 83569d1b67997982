/*
 * Works out one action's share of a rental cart's totals from the title and subscription items
 * whose Action matches. Amount sums the counted line items, and DiscountedAmount takes a matching
 * promotion price and loyalty-redeemed titles off it; SubTotal uses that when present. TaxAmount
 * and TaxRate tax digital-code titles apart from other titles, and GrantTotal adds tax to
 * SubTotal. Nothing is cached: every property re-reads the cart, so Action must be set before any
 * value is read.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.ShoppingCart
{
  public class SubTotalGroup : ISubTotalGroup
  {
    private IRentalShoppingCart _rentalShoppingCart;

    public SubTotalGroup(IRentalShoppingCart rentalShoppingCart)
    {
      _rentalShoppingCart = rentalShoppingCart;
    }

    public RentalShoppingCartItemAction Action { get; set; }

    public decimal Amount
    {
      get
      {
        // Title items count only in Success, Processing or Pending, while subscription items of
        // this action count whatever their status; a null cart or list adds zero, and a negative
        // sum is floored at zero.
        return Math.Max((_rentalShoppingCart?.TitleItems?.Where(x => x.Action == Action && (x.Status == LineItemStatus.Success || x.Status == LineItemStatus.Processing || x.Status == LineItemStatus.Pending)).Sum(x => x.ExtendedPrice)).GetValueOrDefault() + (_rentalShoppingCart?.SubscriptionItems?.Where(x => x.Action == Action).Sum(x => x.ExtendedPrice)).GetValueOrDefault(), Decimal.Zero);
      }
    }

    /// <summary>
    /// Null when neither a matching promotion price nor any redeemed loyalty item applies, which
    /// makes SubTotal fall back to Amount.
    /// </summary>
    public Decimal? DiscountedAmount
    {
      get
      {
        Decimal? nullable = new Decimal?();
        IPromotion promotion = _rentalShoppingCart.Promotion;
        Decimal num1;
        if (promotion == null)
        {
          num1 = Decimal.Zero;
        }
        else
        {
          RentalShoppingCartItemAction? nullable1 = promotion.CartItemAction;
          RentalShoppingCartItemAction action = Action;
          // The promotion price applies only when CartItemAction is set and equals this group's
          // Action; otherwise it counts as zero.
          num1 = nullable1.GetValueOrDefault() == action & nullable1.HasValue ? promotion.Price : Decimal.Zero;
        }
        Decimal num2 = num1;
        IList<IRentalShoppingCartTitleItem> titleItems = _rentalShoppingCart?.TitleItems;
        Decimal? nullable2;
        if (titleItems == null)
        {
          nullable2 = new Decimal?();
        }
        else
        {
          IEnumerable<IRentalShoppingCartTitleItem> source = titleItems.Where(x =>
          {
            if (x.Action == Action)
            {
              if (x.Status == LineItemStatus.Success || x.Status == LineItemStatus.Processing || x.Status == LineItemStatus.Pending)
              {
                // A title counts as redeemed only when it has a points record marked to be
                // redeemed.
                return x.LoyaltyPointsRecord?.ToBeRedeemed ?? false;
              }
            }
            return false;
          });
          if (source == null)
          {
            nullable2 = new Decimal?();
          }
          else
            nullable2 = new Decimal?(source.Sum(x => x.ExtendedPrice));
        }
        Decimal num3 = nullable2.GetValueOrDefault();
        // Example: Amount 10, promotion price 3 and redeemed titles worth 4 give 3. The result is
        // then rounded and floored at zero, so a price larger than Amount yields 0.
        if (num3 > Decimal.Zero || num2 > Decimal.Zero)
          nullable = new Decimal?(this.Amount - num2 - num3);
        if (nullable.HasValue)
          nullable = new Decimal?(Math.Max(Decimal.Round(nullable.Value, 16, MidpointRounding.AwayFromZero), Decimal.Zero));
        return nullable;
      }
    }

    public Decimal DiscountAmountUsed
    {
      get
      {
        Decimal num = new Decimal();
        Decimal? discountedAmount = this.DiscountedAmount;
        // Amount 10 with DiscountedAmount 3 gives 7 used; with no discount the result stays zero.
        if (discountedAmount.HasValue)
          num = Math.Max(Decimal.Round(this.Amount - discountedAmount.Value, 16, MidpointRounding.AwayFromZero), Decimal.Zero);
        return num;
      }
    }

    public Decimal TaxAmount
    {
      get
      {
        Decimal rate = 0.0M;

        // Units with this action require their respective subscription tax rate
        if (Action == RentalShoppingCartItemAction.Unit)
        {
          // Sums each subscription item's Price times its TaxRate, so the total is already a tax
          // amount, and it is taken from Price with no discount applied.
          foreach (IRentalShoppingCartSubscriptionItem item in _rentalShoppingCart.SubscriptionItems)
            rate += item.Price * item.TaxRate;
        }
        else
        {
          // Each part is taxed at its own rate, e.g. digital 5 at 0.1 plus other 10 at 0.08 gives
          // 1.3. These parts are undiscounted sums, unlike SubTotal in the branch below.
          if (HasDigitalCodes)
            rate = DigitalPurchaseAmount * DigitalTaxRate + NonDigitalPurchaseAmount * NonDigitalTaxRate;
          else
            rate = this.SubTotal * this.TaxRate;
        }
        // Rounding to 16 places keeps nearly full precision; any rounding to currency happens
        // elsewhere.
        return Decimal.Round(rate, 16, MidpointRounding.AwayFromZero);
      }
    }

    public Decimal TaxRate
    {
      get
      {
        // A mix of digital and other titles reports the non-digital rate. Otherwise the first
        // matching item's rate is used, or zero when there is none, and Unit takes the first
        // subscription item's rate.
        if (HasDigitalCodes)
        {
          return HasNonDigitalCodes ? NonDigitalTaxRate : DigitalTaxRate;
        }
        else
        {
          if (Action == RentalShoppingCartItemAction.Unit)
            return _rentalShoppingCart?.SubscriptionItems?.FirstOrDefault()?.TaxRate ?? 0.0M;
          else
            return _rentalShoppingCart?.TitleItems?.FirstOrDefault(x => x.Action == Action)?.TaxRate ?? 0.0M;
        }
      }
    }

    /// <summary>
    /// These flags look at every title of this action regardless of status, unlike the purchase
    /// amounts below.
    /// </summary>
    private bool HasDigitalCodes {
      get {
        return _rentalShoppingCart?.TitleItems?.Any((IRentalShoppingCartTitleItem x) => x.Action == Action && x.TitleType == TitleType.DigitalCode) ?? false;
      }
    }

    private bool HasNonDigitalCodes {
      get {
        return _rentalShoppingCart?.TitleItems?.Any((IRentalShoppingCartTitleItem x) => x.Action == Action && x.TitleType != TitleType.DigitalCode) ?? false;
      }
    }

    public Decimal DigitalTaxRate {
      get {
        // The first matching item's rate stands for every digital-code title in the group.
        return _rentalShoppingCart?.TitleItems?.FirstOrDefault((IRentalShoppingCartTitleItem x) => x.Action == Action && x.TitleType == TitleType.DigitalCode)?.TaxRate ?? 0.0M;
      }
    }

    public Decimal NonDigitalTaxRate {
      get {
        return _rentalShoppingCart?.TitleItems?.FirstOrDefault((IRentalShoppingCartTitleItem x) => x.Action == Action && x.TitleType != TitleType.DigitalCode)?.TaxRate ?? 0.0M;
      }
    }

    private decimal DigitalPurchaseAmount
    {
      get
      {
        // Uses the same status filter as Amount, split by TitleType, and is floored at zero.
        return Math.Max((_rentalShoppingCart?.TitleItems?.Where(x => x.Action == Action && x.TitleType == TitleType.DigitalCode && (x.Status == LineItemStatus.Success || x.Status == LineItemStatus.Processing || x.Status == LineItemStatus.Pending)).Sum(x => x.ExtendedPrice)).GetValueOrDefault(), Decimal.Zero);
      }
    }

    private decimal NonDigitalPurchaseAmount
    {
      get
      {
        return Math.Max((_rentalShoppingCart?.TitleItems?.Where(x => x.Action == Action && x.TitleType != TitleType.DigitalCode && (x.Status == LineItemStatus.Success || x.Status == LineItemStatus.Processing || x.Status == LineItemStatus.Pending)).Sum(x => x.ExtendedPrice)).GetValueOrDefault(), Decimal.Zero);
      }
    }

    public Decimal SubTotal
    {
      get
      {
        Decimal? discountedAmount = this.DiscountedAmount;
        if (!discountedAmount.HasValue)
          return this.Amount;
        return discountedAmount.Value;
      }
    }

    /// <summary>
    /// No service fee here; Totals adds the fee and its tax at cart level.
    /// </summary>
    public Decimal GrantTotal
    {
      get
      {
        return this.SubTotal + this.TaxAmount;
      }
    }
  }
}
