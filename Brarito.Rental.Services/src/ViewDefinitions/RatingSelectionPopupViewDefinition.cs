/*
 * Describes the rating selection popup to the kiosk view engine. Entry and exit go to
 * RatingSelectionPopupViewController.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the view definition for the RatingSelectionPopupView.</summary>
  [ViewDefinition(ViewName = "rating_selection_popup_view")]
  public class RatingSelectionPopupViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.RatingSelectionPopupViewDefinition" /> class.</summary>
    public RatingSelectionPopupViewDefinition()
    {
      this.ViewName = "rating_selection_popup_view";
      this.ActiveFlag = true;
      this.ControlName = "RatingSelectionPopupView";
      // Clear is set to false here, as in the genre selection popup. The other definitions leave
      // it at the base default.
      this.Clear = false;
      // Neither hook reads the frame, so whatever parameter opens the popup is not passed to the
      // controller.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => RatingSelectionPopupViewController.ConfigureRatingSelectionPopupView());
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => RatingSelectionPopupViewController.LeaveRatingSelectionPopupView());
    }
  }
}
