/*
 * Registers the sign-in keyboard screen and hands its frame parameter unchanged to
 * KeyboardViewController when the view is entered and when it is left.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "keyboard_sign_in_view")]
	public class KeyboardSignInDefinition : BaseViewDefinition, IViewDefinition
	{
		public KeyboardSignInDefinition()
		{
			base.ViewName = "keyboard_sign_in_view";
			base.ActiveFlag = true;
			// ControlName and ViewName are set as two separate strings, and nothing here derives
			// one from the other.
			base.ControlName = "KeyboardSignInView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				KeyboardViewController.ConfigureView(viewFrameInstance?.Parameter);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				KeyboardViewController.ClosingView(viewFrameInstance?.Parameter);
			};
		}
	}
}
