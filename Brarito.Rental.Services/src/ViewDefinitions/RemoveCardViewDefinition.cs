/*
 * Registers the remove-card view, configures it from RemoveCardViewParameters on entry and calls
 * the controller's leave hook on exit. Clear stays at the base default.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "remove_card_view")]
    public class RemoveCardViewDefinition : BaseViewDefinition
    {
      public RemoveCardViewDefinition()
      {
        ViewName = "remove_card_view";
        ActiveFlag = true;
        ControlName = "RemoveCardView";
        // The as-cast yields null for another type, but without a null-conditional, a null frame
        // instance throws NullReferenceException.
        OnEnter = viewFrameInstance => RemoveCardViewController.ConfigureView(viewFrameInstance.Parameter as RemoveCardViewParameters);
        OnLeave = viewFrameInstance => RemoveCardViewController.LeaveView();
      }
    }
}
