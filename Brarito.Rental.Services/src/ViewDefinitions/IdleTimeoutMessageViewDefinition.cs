/*
 * Registers idle_timeout_message_view on the IdleTimeoutMessageView control. On entry and on leave
 * it passes the whole frame instance to IdleTimeoutMessageViewController, not just the frame's
 * parameter.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "idle_timeout_message_view")]
  public class IdleTimeoutMessageViewDefinition : BaseViewDefinition, IViewDefinition
  {
    public IdleTimeoutMessageViewDefinition()
    {
      this.ViewName = "idle_timeout_message_view";
      this.ActiveFlag = true;
      this.Clear = false;
      this.ControlName = "IdleTimeoutMessageView";
      // The frame is forwarded unchanged, null included, so ConfigureView and CleanupView see
      // exactly what the engine supplies.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.IdleTimeoutMessageViewController.ConfigureView(viewFrameInstance));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.IdleTimeoutMessageViewController.CleanupView(viewFrameInstance));
    }
  }
}
