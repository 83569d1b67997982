/*
 * Holds a BraritoPlus subscription offer. The constructor builds on the base subscription setup,
 * fixes SubscriptionType to BraritoPlus and starts an empty offer-period list. The remaining
 * properties are plain settable texts, flags and a margin for the screens that present the offer.
 */
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Profile;
using System.Collections.Generic;
using System.Windows;

namespace Brarito.Rental.Services.KioskProduct
{
  /// <summary>
  /// BraritoPlus offer carrying its offer periods and the texts and layout settings shown on its
  /// screens.
  /// </summary>
  public class BraritoPlusSubscriptionProduct : SubscriptionProduct, IBraritoPlusSubscriptionProduct, ISubscriptionProduct, IKioskProduct
  {
    public bool IsPromotional { get; set; }

    /// <summary>
    /// The list reference is fixed in the constructor and the setter is private, so callers add
    /// periods to this list rather than replacing it.
    /// </summary>
    public IList<IBraritoPlusOfferPeriod> OfferPeriods { get; private set; }

    public BraritoPlusSubscriptionProduct(Store store)
      : base(store)
    {
      this.SubscriptionType = SubscriptionType.BraritoPlus;
      this.OfferPeriods = (IList<IBraritoPlusOfferPeriod>) new List<IBraritoPlusOfferPeriod>();
    }

    public Thickness MainStackPanelMargin { get; set; }

    public string TitleText { get; set; }

    public string SubtitleText { get; set; }

    public string LegalText { get; set; }

    public string MyBagProductDescription { get; set; }

    public string Benefit1Header { get; set; }

    public string Benefit1Detail { get; set; }

    public string Benefit2Header { get; set; }

    public string Benefit2Detail { get; set; }

    public string Benefit3Header { get; set; }

    public string Benefit3Detail { get; set; }

    public bool ShowTopBoxArtDisplay { get; set; }

    public bool ShowBottomBoxArtDisplay { get; set; }

    public string AcceptanceTerms { get; set; }
  }
}
