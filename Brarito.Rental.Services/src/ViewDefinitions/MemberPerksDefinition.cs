/*
 * Registers the member perks screen and forwards its frame parameter, typed as PerksMemberInfo, to
 * MemberPerksViewController on entry and exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
	[ViewDefinition(ViewName = "member_perks_view")]
	public class MemberPerksDefinition : BaseViewDefinition, IViewDefinition
	{
		public MemberPerksDefinition()
		{
			base.ViewName = "member_perks_view";
			base.ActiveFlag = true;
			base.ControlName = "MemberPerksView";
			base.OnEnter = delegate (IViewFrameInstance viewFrameInstance)
			{
				// The as cast gives null rather than an exception when Parameter holds another
				// type such as PointsMemberInfo, so ConfigureView then receives null.
				MemberPerksViewController.ConfigureView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as PerksMemberInfo) : null);
			};
			base.OnLeave = delegate (IViewFrameInstance viewFrameInstance)
			{
				MemberPerksViewController.ClosingView((viewFrameInstance != null) ? (viewFrameInstance.Parameter as PerksMemberInfo) : null);
			};
		}
	}
}
