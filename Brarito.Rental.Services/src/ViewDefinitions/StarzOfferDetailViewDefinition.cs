/*
 * Registers "starz_offer_detail_view" with the StarzOfferDetailView control. On entry the frame
 * parameter is cast with as, so anything that is not an IStarzSubscriptionProduct reaches
 * ConfigureView as null. Leaving calls ClosingView with no arguments.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "starz_offer_detail_view")]
    public class StarzOfferDetailViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public StarzOfferDetailViewDefinition()
        {
            ViewName = "starz_offer_detail_view";
            ActiveFlag = true;
            ControlName = "StarzOfferDetailView";
            OnEnter = viewFrameInstance => StarzOfferDetailViewController.ConfigureView(viewFrameInstance.Parameter as IStarzSubscriptionProduct);
            OnLeave = viewFrameInstance => StarzOfferDetailViewController.ClosingView();
        }
    }
}
