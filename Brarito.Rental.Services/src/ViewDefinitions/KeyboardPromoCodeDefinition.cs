/*
 * Registers the promo-code keyboard screen under one name in both the attribute and ViewName, and
 * routes entry and exit to KeyboardViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "keyboard_promo_view")]
	public class KeyboardPromoCodeDefinition : BaseViewDefinition, IViewDefinition
	{
		public KeyboardPromoCodeDefinition()
		{
			base.ViewName = "keyboard_promo_view";
			base.ActiveFlag = true;
			base.ControlName = "KeyboardPromoView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				// Null-conditional access yields null for a missing frame instead of throwing a
				// NullReferenceException.
				KeyboardViewController.ConfigureView(viewFrameInstance?.Parameter);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				KeyboardViewController.ClosingView(viewFrameInstance?.Parameter);
			};
		}
	}
}
