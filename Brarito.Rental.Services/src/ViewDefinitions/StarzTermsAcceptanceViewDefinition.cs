/*
 * Registers the view StarzSignupService shows for terms acceptance. On entry its
 * StarzTermsAcceptanceViewParameters, holding product and email, go to the controller, and a
 * parameter of any other type arrives as null.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "starz_terms_acceptance_view")]
    public class StarzTermsAcceptanceViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public StarzTermsAcceptanceViewDefinition()
        {
            ViewName = "starz_terms_acceptance_view";
            ActiveFlag = true;
            ControlName = "StarzTermsAcceptanceView";
            OnEnter = viewFrameInstance => StarzTermsAcceptanceViewController.ConfigureStarzTermsAcceptanceView(viewFrameInstance.Parameter as StarzTermsAcceptanceViewParameters);
        }
    }
}
