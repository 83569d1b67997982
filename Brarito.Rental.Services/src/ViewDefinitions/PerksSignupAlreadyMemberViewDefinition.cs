using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the basic experience for the perks signup already member view.</summary>
  [ViewDefinition(ViewName = "perks_signup_already_member_view")]
  public class PerksSignupAlreadyMemberViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.PerksSignupAlreadyMemberViewDefinition" /> class.</summary>
    public PerksSignupAlreadyMemberViewDefinition()
    {
      this.ViewName = "perks_signup_already_member_view";
      this.ActiveFlag = true;
      // The control name spells "SignUp" with a capital U, unlike the view name, and must match
      // the control as written.
      this.ControlName = "PerksSignUpAlreadyMemberView";
      // No OnLeave is set here; the parameter must be SimpleInfoWithSignUpFlow, or the controller
      // gets null.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => SimpleViewController.ConfigurePerksSignupAlreadymemberView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as SimpleInfoWithSignUpFlow));
    }
  }
}
