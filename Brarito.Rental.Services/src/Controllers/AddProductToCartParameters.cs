/*
 * Carries the inputs for adding one title product to the cart: the product, whether it is a
 * purchase, its pricing record, where the item came from, and an optional benefit id from which
 * one flag is derived.
 */
using System.Web;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.AudioVideo;
using Brarito.KioskEngine.ComponentModel.Launch;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.IAD;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Receipt;
using Brarito.Core.AuditService;
using Brarito.Controls;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model.Launch;
using Brarito.KioskEngine.ComponentModel.Locogui;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.Rss;

namespace Brarito.Rental.Services.Controllers
{
  public class AddProductToCartParameters
  {
    public ITitleProduct TitleProduct { get; set; }

    public bool IsPurchase { get; set; }

    public IPricingRecord PricingRecord { get; set; }

    public ItemSourceType ItemSourceType { get; set; }

    public int? BraritoPlusBenefitId { get; set; }

    /// <summary>
    /// True only when the benefit id is exactly 2; a null id yields 0 from GetValueOrDefault, so
    /// the flag is false.
    /// </summary>
    public bool IsBraritoPlusFreeOneNightRental => this.BraritoPlusBenefitId.GetValueOrDefault() == 2 && this.BraritoPlusBenefitId.HasValue;
  }
}
