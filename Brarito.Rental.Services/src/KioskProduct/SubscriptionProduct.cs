/*
 * Base for subscription kiosk products: it marks the product type as Subscription and keeps price
 * and tax rate behind protected virtual get/set hooks. A subclass can compute or redirect these
 * values while Price and TaxRate stay the public face.
 */
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Profile;
using System;

namespace Brarito.Rental.Services.KioskProduct
{
  public class SubscriptionProduct : Brarito.Rental.Services.KioskProduct.KioskProduct, ISubscriptionProduct, IKioskProduct
  {
    private Decimal _price;
    private Decimal _taxRate;

    public string SubscriptionId { get; set; }

    public SubscriptionType SubscriptionType { get; set; }

    public Decimal Price
    {
      get
      {
        return this.GetPrice();
      }
      set
      {
        this.SetPrice(value);
      }
    }

    public Decimal TaxRate
    {
      get
      {
        return this.GetTaxRate();
      }
      set
      {
        this.SetTaxRate(value);
      }
    }

    public SubscriptionProduct(Store store)
      : base(store)
    {
      this.KioskProductType = KioskProductType.Subscription;
    }

    protected virtual Decimal GetPrice()
    {
      return this._price;
    }

    protected virtual void SetPrice(Decimal price)
    {
      this._price = price;
    }

    protected virtual Decimal GetTaxRate()
    {
      return this._taxRate;
    }

    protected virtual void SetTaxRate(Decimal taxRate)
    {
      this._taxRate = taxRate;
    }

    /// <summary>
    /// Orders by SubscriptionType first and, on a tie, by SubscriptionId. A null argument boxes to
    /// null, which Enum.CompareTo ranks below any value, so the result is positive without reaching
    /// the id comparison.
    /// </summary>
    public int CompareTo(ISubscriptionProduct subscriptionProduct)
    {
      int num = this.SubscriptionType.CompareTo((object) (subscriptionProduct == null ? new SubscriptionType?() : new SubscriptionType?(subscriptionProduct.SubscriptionType)));
      if (num == 0)
        num = this.SubscriptionId.CompareTo(subscriptionProduct?.SubscriptionId);
      return num;
    }
  }
}
