/*
 * Registers the multi-night pricing popup, configures it from a MultiNightPricingPopupInfo
 * parameter on entry, and calls LeaveMultiNightPricingPopupView on exit with no argument.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "multi_night_pricing_popup_view")]
	public class MultiNightPricingPopupViewDefinition : BaseViewDefinition, IViewDefinition
	{
		public MultiNightPricingPopupViewDefinition()
		{
			base.ViewName = "multi_night_pricing_popup_view";
			base.ActiveFlag = true;
			base.ControlName = "MultiNightPricingPopupView";
			// Among these definitions, only this one sets Clear, and it sets it to false; the
			// others keep the base class value.
			base.Clear = false;
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				MultiNightPricingPopupViewController.ConfigureMultiNightPricingPopupView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as MultiNightPricingPopupInfo) : null);
			};
			base.OnLeave = delegate (IViewFrameInstance _)
			{
				// The discard parameter means the frame is ignored, so the leave call does not
				// depend on the parameter used at entry.
				MultiNightPricingPopupViewController.LeaveMultiNightPricingPopupView();
			};
		}
	}
}
