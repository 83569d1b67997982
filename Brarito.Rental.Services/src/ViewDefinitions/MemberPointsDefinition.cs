/*
 * Registers the member points screen, the counterpart of the perks definition, and passes a
 * PointsMemberInfo parameter to MemberPointsViewController on both entry and exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "member_points_view")]
	public class MemberPointsDefinition : BaseViewDefinition, IViewDefinition
	{
		public MemberPointsDefinition()
		{
			base.ViewName = "member_points_view";
			base.ActiveFlag = true;
			base.ControlName = "MemberPointsView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				MemberPointsViewController.ConfigureView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as PointsMemberInfo) : null);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				// Leaving reads Parameter from the frame again, so the controller sees whatever
				// object the frame holds at that moment, cast the same way as on entry.
				MemberPointsViewController.ClosingView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as PointsMemberInfo) : null);
			};
		}
	}
}
