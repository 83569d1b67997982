/*
 * Registers the new-cart confirmation view, hands the controller typed parameters on entry and
 * calls its leave hook on exit. Clear stays at the base default.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "new_cart_confirm_view")]
    public class NewCartConfirmViewDefinition : BaseViewDefinition
    {
      public NewCartConfirmViewDefinition()
      {
        ViewName = "new_cart_confirm_view";
        ActiveFlag = true;
        ControlName = "NewCartConfirmView";
        // The direct cast needs a non-null frame; a Parameter of another type throws
        // InvalidCastException before the controller runs.
        OnEnter = viewFrameInstance => NewCartConfirmViewController.ConfigureView((NewCartConfirmviewParameters) viewFrameInstance.Parameter);
        OnLeave = viewFrameInstance => NewCartConfirmViewController.LeaveView();
      }
    }
}
