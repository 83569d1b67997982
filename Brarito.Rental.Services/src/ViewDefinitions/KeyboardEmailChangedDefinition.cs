/*
 * Registers the email-change keyboard screen and wires its entry and exit hooks to the shared
 * KeyboardViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "keyboard_email_change_view")]
	public class KeyboardEmailChangedDefinition : BaseViewDefinition, IViewDefinition
	{
		public KeyboardEmailChangedDefinition()
		{
			base.ViewName = "keyboard_email_change_view";
			base.ActiveFlag = true;
			base.ControlName = "KeyboardEmailChangeView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				// The parameter is passed uncast as an object, so the controller gets whatever the
				// caller supplied, or null when the frame itself is null.
				KeyboardViewController.ConfigureView(viewFrameInstance?.Parameter);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				KeyboardViewController.ClosingView(viewFrameInstance?.Parameter);
			};
		}
	}
}
