/*
 * Describes the lead generation offer confirmation screen to the kiosk view engine. On entry the
 * frame's parameter is passed, typed, to LeadGenerationOfferConfirmationViewController, and exit
 * calls the controller's leave method.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the basic experience for the lead generation offer confirmation view.</summary>
  [ViewDefinition(ViewName = "lead_generation_offer_confirmation_view")]
  public class LeadGenerationOfferConfirmationViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.LeadGenerationOfferConfirmationViewDefinition" /> class.</summary>
    public LeadGenerationOfferConfirmationViewDefinition()
    {
      // This string matches the ViewName in the attribute above, so a rename must change both.
      this.ViewName = "lead_generation_offer_confirmation_view";
      this.ActiveFlag = true;
      this.ControlName = "LeadGenerationOfferConfirmationView";
      // A null frame, or a parameter that is not a LeadGenerationOfferConfirmationViewParameters,
      // reaches the configure call as null rather than throwing.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => LeadGenerationOfferConfirmationViewController.ConfigureLeadGenerationOfferConfirmationView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as LeadGenerationOfferConfirmationViewParameters));
      // The leave call takes no arguments, so nothing from the frame is passed on exit.
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => LeadGenerationOfferConfirmationViewController.LeaveLeadGenerationOfferConfirmationView());
    }
  }
}
