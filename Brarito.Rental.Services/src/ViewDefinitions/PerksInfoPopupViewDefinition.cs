/*
 * Registers the perks-information popup with Clear set to false. Its control, BulletListPopupView,
 * is the same one used by reserve_online_popup_view, so the two entries differ only in name and in
 * the BulletListPopupViewController methods they call.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "perks_info_popup_view")]
    public class PerksInfoPopupViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public PerksInfoPopupViewDefinition()
        {
            ViewName = "perks_info_popup_view";
            ActiveFlag = true;
            // This control is shared with reserve_online_popup_view, and the method chosen in
            // OnEnter decides which content it shows.
            ControlName = "BulletListPopupView";
            Clear = false;
            // A null frame, or a Parameter that is not a BulletListPopupParameters, reaches the
            // controller as null.
            OnEnter = viewFrameInstance=>BulletListPopupViewController.ConfigurePerksInfoView(viewFrameInstance?.Parameter as BulletListPopupParameters);
            // The frame is ignored when leaving.
            OnLeave = viewFrameInstance => BulletListPopupViewController.LeavePerksInfoView();
        }

        string IViewDefinition.ViewName => ViewName;

        bool IViewDefinition.ActiveFlag => ActiveFlag;

        bool IViewDefinition.IsStartOverView => IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => IsMaintenanceModeView;

        string IViewDefinition.ControlName => ControlName;

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter => OnEnter;

        System.Action<IViewFrameInstance> IViewDefinition.OnLeave => OnLeave;

        bool IViewDefinition.Clear => Clear;
    }
}
