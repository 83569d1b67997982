/*
 * Registers format_filter_popup_view on the FormatSelectionPopupView control and wires its entry
 * and exit hooks to FormatFilterPopupViewController. Both hooks ignore the frame instance, so no
 * parameter reaches the controller.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "format_filter_popup_view")]
  public class FormatFilterPopupDefinition : BaseViewDefinition, IViewDefinition
  {
    public FormatFilterPopupDefinition()
    {
      this.ViewName = "format_filter_popup_view";
      this.ActiveFlag = true;
      // The purchase and rental format popups use this same control name, so one control serves
      // all three views.
      this.ControlName = "FormatSelectionPopupView";
      this.Clear = false;
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.FormatFilterPopupViewController.ConfigureFormatFilterPopupView());
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.FormatFilterPopupViewController.LeaveFormatFilterPopupView());
    }
  }
}
