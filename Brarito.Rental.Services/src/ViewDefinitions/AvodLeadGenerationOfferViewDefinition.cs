/*
 * Describes the AVOD lead generation offer screen to the kiosk view engine. It names the screen
 * and its control, and hands entry and exit to AvodLeadGenerationOfferViewController.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the basic experience for the Avod Lead Generation Offer View.</summary>
  [ViewDefinition(ViewName = "avod_lead_generation_offer_view")]
  public class AvodLeadGenerationOfferViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.AvodLeadGenerationOfferViewDefinition" /> class.</summary>
    public AvodLeadGenerationOfferViewDefinition()
    {
      // This string matches the ViewName in the attribute above, so a rename must change both.
      this.ViewName = "avod_lead_generation_offer_view";
      this.ActiveFlag = true;
      this.ControlName = "AvodLeadGenerationOfferView";
      // If the frame is missing, or its parameter is some other type, the controller gets null,
      // because the null check and the "as" cast both give null instead of throwing.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => AvodLeadGenerationOfferViewController.ConfigureAvodLeadGenerationOfferView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as AvodLeadGenerationOfferViewParameters));
      // Leaving ignores the frame and its parameter, and the controller call takes no arguments.
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => AvodLeadGenerationOfferViewController.LeaveAvodLeadGenerationOfferView());
    }
  }
}
