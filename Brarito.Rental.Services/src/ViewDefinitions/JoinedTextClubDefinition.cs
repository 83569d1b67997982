/*
 * Registers the view named join_text_club_promo_view and binds it to the JoinTextClubPromoView
 * control, configuring its text from the frame parameter on entry.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using Brarito.Rental.UI.Views;
    using System;

    [ViewDefinition(ViewName = "join_text_club_promo_view")]
    public class JoinedTextClubDefinition : BaseViewDefinition, IViewDefinition
    {
        public JoinedTextClubDefinition()
        {
            this.ViewName = "join_text_club_promo_view";
            this.ActiveFlag = true;
            this.ControlName = "JoinTextClubPromoView";
            // A null frame, or a parameter that is not SimpleInfo, reaches ConfigureTextView as
            // null rather than throwing here.
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => SimpleViewController.ConfigureTextView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as SimpleInfo));
        }
    }
}
