/*
 * Registers keyboard_email_coming_soon_view on the KeyboardEmailComingSoonView control and
 * delegates to KeyboardViewController. The frame's raw parameter object is passed on entry and
 * again on leave.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "keyboard_email_coming_soon_view")]
  public class KeyboardComingSoonDefinition : BaseViewDefinition, IViewDefinition
  {
    public KeyboardComingSoonDefinition()
    {
      this.ViewName = "keyboard_email_coming_soon_view";
      this.ActiveFlag = true;
      // Clear is not assigned here, so this view keeps whatever value BaseViewDefinition gives it.
      this.ControlName = "KeyboardEmailComingSoonView";
      // Both hooks pass the parameter as a plain object with no type check, and pass null when the
      // frame itself is null.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.KeyboardViewController.ConfigureView(viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.KeyboardViewController.ClosingView(viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null));
    }
  }
}
