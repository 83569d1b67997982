/*
 * Registers the sort selection popup with Clear false. It calls parameterless configure and leave
 * methods on its controller.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "sort_selection_popup_view")]
    public class SortSelectionPopupViewDefinition : BaseViewDefinition
    {
      public SortSelectionPopupViewDefinition()
      {
        ViewName = "sort_selection_popup_view";
        ActiveFlag = true;
        ControlName = "SortSelectionPopupView";
        Clear = false;
        // No data comes through the frame, so what the popup shows comes from elsewhere.
        OnEnter = viewFrameInstance => SortSelectionPopupViewController.ConfigureSortSelectionPopupView();
        OnLeave = viewFrameInstance => SortSelectionPopupViewController.LeaveSortSelectionPopupView();
      }
    }
}
