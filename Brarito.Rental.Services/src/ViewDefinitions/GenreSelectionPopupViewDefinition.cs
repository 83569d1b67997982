/*
 * Describes the genre selection popup to the kiosk view engine. Both entry and exit go to
 * GenreSelectionPopupViewController.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
  /// <summary>Defines the view definition for the GenreSelectionPopupView.</summary>
  [ViewDefinition(ViewName = "genre_selection_popup_view")]
  public class GenreSelectionPopupViewDefinition : BaseViewDefinition, IViewDefinition
  {
    /// <summary>Initializes a new instance of the <see cref="T:Brarito.Rental.Services.ViewDefinitions.GenreSelectionPopupViewDefinition" /> class.</summary>
    public GenreSelectionPopupViewDefinition()
    {
      this.ViewName = "genre_selection_popup_view";
      this.ActiveFlag = true;
      this.ControlName = "GenreSelectionPopupView";
      // Clear is set to false here, as in the rating selection popup. The other definitions leave
      // it at the base default.
      this.Clear = false;
      // Both hooks ignore the frame, so a parameter supplied when the popup opens reaches neither
      // controller call.
      this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => GenreSelectionPopupViewController.ConfigureGenreSelectionPopupView());
      this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => GenreSelectionPopupViewController.LeaveGenreSelectionPopupView());
    }
  }
}
