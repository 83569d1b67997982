/*
 * Registers the recommendation-on-pickup view with the kiosk engine, binds it to the
 * RecommendationOnPickupView control, and forwards enter and leave to
 * RecommendationOnPickupViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "recommendation_on_pickup_view")]
    public class RecommendationOnPickupDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public RecommendationOnPickupDefinition()
        {
            this.ViewName = "recommendation_on_pickup_view";
            this.ActiveFlag = true;
            this.ControlName = "RecommendationOnPickupView";
            // Neither handler reads the frame, so any parameter passed when navigating here is
            // ignored by this definition.
            this.OnEnter = viewFrameInstance => RecommendationOnPickupViewController.ConfigureView();
            this.OnLeave = viewFrameInstance => RecommendationOnPickupViewController.CleanupRecommendationOnPickupView();
        }
    }
}
