/*
 * Registers the perks offer details popup with Clear false. On entry it passes the frame's
 * parameter, as a PerksOfferListItemModel, to the controller, and calls a parameterless leave hook
 * on exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "perks_offer_details_view")]
    public class PerksOfferDetailsViewDefinition : BaseViewDefinition
    {
        public PerksOfferDetailsViewDefinition()
        {
            ViewName = "perks_offer_details_view";
            ActiveFlag = true;
            ControlName = "PerksOfferDetailsView";
            Clear = false;
            // Gives null for a null frame or a parameter of any other type.
            OnEnter = viewFrameInstance => PerksOfferDetailsViewController.ConfigurePerksOfferDetailsView(viewFrameInstance?.Parameter as PerksOfferListItemModel);
            OnLeave = viewFrameInstance => PerksOfferDetailsViewController.LeavePerksOfferDetailsView();
        }
    }
}
