/*
 * Binds the member perks popup to its control. On both entry and leave, it forwards the frame's
 * parameter, read as PerksPopupInfo, to the controller.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "member_perks_popup_view")]
	public class MemberPerksPopupViewDefinition : BaseViewDefinition
	{
		public MemberPerksPopupViewDefinition()
		{
			ViewName = "member_perks_popup_view";
			ActiveFlag = true;
			ControlName = "MemberPerksPopupView";
			Clear = false;
			// The null-conditional and the as-cast give null when the frame is null or its
			// parameter is another type, so the controller receives null then.
			OnEnter = viewFrameInstance => MemberPerksPopupViewController.ConfigureView(viewFrameInstance?.Parameter as PerksPopupInfo);
			OnLeave = viewFrameInstance => MemberPerksPopupViewController.ClosingView(viewFrameInstance?.Parameter as PerksPopupInfo);
		}
	}
}
