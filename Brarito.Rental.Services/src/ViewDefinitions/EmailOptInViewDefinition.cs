using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the basic experience for the email opt in view.</summary>
  [ViewDefinition(ViewName = "email_optin_view")]
  public class EmailOptInViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.EmailOptInViewDefinition" /> class.</summary>
    public EmailOptInViewDefinition()
    {
      // The name must match the ViewDefinition attribute's ViewName above.
      this.ViewName = "email_optin_view";
      this.ControlName = "EmailOptInView";
      // Unlike the other definitions, this dereferences the frame without a null check, so it
      // relies on a non-null frame; a parameter that is not an Action arrives as null.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => EmailOptInViewController.ConfigureView(viewFrameInstance.Parameter as Action));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => EmailOptInViewController.LeaveView());
    }
  }
}
