/*
 * Registers the general message screen, names its control, and wires entry and exit hooks that
 * hand the frame's parameter to GeneralMessageViewController as a GeneralMessageViewModel.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "general_message_view")]
	public class GeneralMessageViewDefinition : BaseViewDefinition, IViewDefinition
	{
		public GeneralMessageViewDefinition()
		{
			base.ViewName = "general_message_view";
			base.ActiveFlag = true;
			base.ControlName = "GeneralMessageView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				// A null frame, or a parameter of any other type, reaches ConfigureMessageView as
				// null because of the null check and the as cast.
				GeneralMessageViewController.ConfigureMessageView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as GeneralMessageViewModel) : null);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				GeneralMessageViewController.LeaveMessageView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as GeneralMessageViewModel) : null);
			};
		}
	}
}
