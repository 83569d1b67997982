/*
 * Registers rental_popup_view on FormatSelectionPopupView and drives it with the same
 * PurchaseFormatSelectionPopupViewController methods as purchase_popup_view. The two constructors
 * differ only in the ViewName they set.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  [ViewDefinition(ViewName = "rental_popup_view")]
  public class RentalFormatSelectionPopupDefinition : BaseViewDefinition, IViewDefinition
  {
    public RentalFormatSelectionPopupDefinition()
    {
      this.ViewName = "rental_popup_view";
      this.ActiveFlag = true;
      this.ControlName = "FormatSelectionPopupView";
      this.Clear = false;
      // What the popup shows depends on the RentalFormatSelectionViewParameter supplied, which
      // becomes null when it is absent or of another type.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.PurchaseFormatSelectionPopupViewController.ConfigureRentalFormatSelectionPopupView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as RentalFormatSelectionViewParameter));
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => Brarito.Rental.Services.Controllers.PurchaseFormatSelectionPopupViewController.LeaveRentalFormatSelectionPopupView());
    }
  }
}
