/*
 * Registers the reserve-online popup with Clear set to false. It reuses the BulletListPopupView
 * control that perks_info_popup_view also uses, but routes entry and exit to separate
 * BulletListPopupViewController methods.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "reserve_online_popup_view")]
    public class ReserveOnlinePopupViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public ReserveOnlinePopupViewDefinition()
        {
            ViewName = "reserve_online_popup_view";
            ActiveFlag = true;
            // This control is shared with perks_info_popup_view, and the configure method called
            // on entry picks this popup's content.
            ControlName = "BulletListPopupView";
            Clear = false;
            // A null frame, or a Parameter that is not a BulletListPopupParameters, reaches
            // ConfigureBrariToAppInfoView as null.
            OnEnter = viewFrameInstance => BulletListPopupViewController.ConfigureBrariToAppInfoView(viewFrameInstance?.Parameter as BulletListPopupParameters);
            // The frame is ignored when leaving.
            OnLeave = viewFrameInstance => BulletListPopupViewController.LeaveBraritoAppInfoView();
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
