/*
 * Registers the browse screen as browse_view, bound to the BrowseView control, with
 * BrowseViewController doing setup on entry and cleanup on exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "browse_view")]
    public class BrowseViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public BrowseViewDefinition()
        {
            ViewName = "browse_view";
            ActiveFlag = true;
            ControlName = "BrowseView";
            // A null frame, or a Parameter of another type, reaches ConfigureBrowseView as null.
            OnEnter = viewFrameInstance => BrowseViewController.ConfigureBrowseView(viewFrameInstance?.Parameter as BrowseViewParameters);
            // The frame is ignored, so cleanup does not depend on what the view was opened with.
            OnLeave = viewFrameInstance => BrowseViewController.CleanupBrowseView();
        }

        string IViewDefinition.ViewName => ViewName;

        bool IViewDefinition.ActiveFlag => ActiveFlag;

        bool IViewDefinition.IsStartOverView => IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => IsMaintenanceModeView;

        string IViewDefinition.ControlName => ControlName;

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter => OnEnter;

        System.Action<IViewFrameInstance> IViewDefinition.OnLeave => OnLeave;

        /// <summary>
        /// Clear is not assigned in this constructor, so this returns whatever value
        /// BaseViewDefinition holds.
        /// </summary>
        bool IViewDefinition.Clear => Clear;
    }
}
