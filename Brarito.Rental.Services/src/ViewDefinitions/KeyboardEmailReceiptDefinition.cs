/*
 * Registers the email-receipt keyboard screen; apart from its names it is wired like the other
 * keyboard definitions, with both hooks calling KeyboardViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "keyboard_email_receipt_view")]
	public class KeyboardEmailReceiptDefinition : BaseViewDefinition, IViewDefinition
	{
		public KeyboardEmailReceiptDefinition()
		{
			base.ViewName = "keyboard_email_receipt_view";
			base.ActiveFlag = true;
			base.ControlName = "KeyboardEmailReceiptView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				KeyboardViewController.ConfigureView(viewFrameInstance?.Parameter);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				// ClosingView receives the same uncast Parameter read from the frame, or null if
				// the frame is null.
				KeyboardViewController.ClosingView(viewFrameInstance?.Parameter);
			};
		}
	}
}
