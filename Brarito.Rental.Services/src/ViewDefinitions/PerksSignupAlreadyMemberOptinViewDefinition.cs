using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>
  /// Defines the basic experience for the perks signup already member optin view.
  /// </summary>
  [ViewDefinition(ViewName = "perks_signup_already_member_optin_view")]
  public class PerksSignupAlreadyMemberOptinViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.PerksSignupAlreadyMemberOptinViewDefinition" /> class.</summary>
    public PerksSignupAlreadyMemberOptinViewDefinition()
    {
      this.ViewName = "perks_signup_already_member_optin_view";
      this.ActiveFlag = true;
      // The control name spells "SignUp" and "OptIn" with capitals, unlike the view name, and must
      // match the control as written.
      this.ControlName = "PerksSignUpAlreadyMemberOptInView";
      // No OnLeave is set, so nothing of this definition runs when the view closes; a parameter
      // that is not PerksSignupAlreadyMemberOptInViewInfo arrives as null.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => SimpleViewController.ConfigurePerksSignupAlreadymemberOptinView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as PerksSignupAlreadyMemberOptInViewInfo));
    }
  }
}
