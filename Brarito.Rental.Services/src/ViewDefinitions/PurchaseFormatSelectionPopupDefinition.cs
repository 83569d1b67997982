/*
 * Registers purchase_popup_view on the shared FormatSelectionPopupView control. On entry it hands
 * the frame's parameter to PurchaseFormatSelectionPopupViewController as a
 * RentalFormatSelectionViewParameter, and on leave it makes a parameterless call.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "format_filter_popup_view")]
  public class PurchaseFormatSelectionPopupDefinition : BaseViewDefinition, IViewDefinition
  {
    public PurchaseFormatSelectionPopupDefinition()
    {
      this.ViewName = "purchase_popup_view";
      this.ActiveFlag = true;
      this.ControlName = "FormatSelectionPopupView";
      this.Clear = false;
      // A missing frame or a parameter of any other type arrives as null instead of throwing.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.PurchaseFormatSelectionPopupViewController.ConfigureRentalFormatSelectionPopupView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as RentalFormatSelectionViewParameter));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.PurchaseFormatSelectionPopupViewController.LeaveRentalFormatSelectionPopupView());
    }
  }
}
