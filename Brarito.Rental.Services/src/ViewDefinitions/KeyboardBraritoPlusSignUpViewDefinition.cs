/*
 * Describes the Brarito Plus keyboard signup screen to the kiosk view engine. Entry and exit both
 * pass the frame's raw parameter to the shared KeyboardViewController.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the basic experience for the keyboard Brarito Plus signup view.</summary>
  [ViewDefinition(ViewName = "keyboard_brarito_plus_signup_view")]
  public class KeyboardBraritoPlusSignupViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.KeyboardBraritoPlusSignupViewDefinition" /> class.</summary>
    public KeyboardBraritoPlusSignupViewDefinition()
    {
      this.ViewName = "keyboard_brarito_plus_signup_view";
      this.ActiveFlag = true;
      this.ControlName = "KeyboardBraritoPlusSignupView";
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance =>
      {
        // The null-conditional turns a missing frame into a null parameter. The value stays
        // untyped, so any cast or check happens in KeyboardViewController.
        object parameter = viewFrameInstance?.Parameter;
        KeyboardViewController.ConfigureView(parameter);
      });
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance =>
      {
        object parameter = viewFrameInstance?.Parameter;
        // On leave, ClosingView reads from the same frame property that ConfigureView read on
        // entry.
        KeyboardViewController.ClosingView(parameter);
      });
    }
  }
}
