/*
 * Registers the terms acceptance screen with the kiosk engine. The constructor fills the
 * BaseViewDefinition members, and explicit IViewDefinition getters return them. On entry, the
 * frame's parameter is read as BraritoPlusTermsAcceptanceViewParameters and passed to the
 * controller's configure call.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// The attribute's view name and the constructor's ViewName are the same literal; editing one
    /// alone makes them disagree.
    /// </summary>
    [ViewDefinition(ViewName = "brarito_plus_terms_acceptance_view")]
    public class BraritoPlusTermsAcceptanceViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public BraritoPlusTermsAcceptanceViewDefinition()
        {
            ViewName = "brarito_plus_terms_acceptance_view";
            ActiveFlag = true;
            ControlName = "BraritoPlusTermsAcceptanceView";
            // The frame is dereferenced without ?., so a null frame instance throws
            // NullReferenceException; a parameter of another type reaches the controller as null.
            OnEnter = viewFrameInstance => BraritoPlusTermsAcceptanceViewController.ConfigureBraritoPlusTermsAcceptanceView(viewFrameInstance.Parameter as BraritoPlusTermsAcceptanceViewParameters);
        }

        /// <summary>
        /// Explicit getters, reachable only through an IViewDefinition reference, each return the
        /// matching base member.
        /// </summary>
        string IViewDefinition.ViewName
        {
            get
            {
                return ViewName;
            }
        }

        bool IViewDefinition.ActiveFlag
        {
            get
            {
                return ActiveFlag;
            }
        }

        bool IViewDefinition.IsStartOverView
        {
            get
            {
                return IsStartOverView;
            }
        }

        bool IViewDefinition.IsMaintenanceModeView
        {
            get
            {
                return IsMaintenanceModeView;
            }
        }

        string IViewDefinition.ControlName
        {
            get
            {
                return ControlName;
            }
        }

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter
        {
            get
            {
                return OnEnter;
            }
        }

        /// <summary>
        /// OnLeave is never assigned in the constructor, so this returns whatever
        /// BaseViewDefinition holds.
        /// </summary>
        System.Action<IViewFrameInstance> IViewDefinition.OnLeave
        {
            get
            {
                return OnLeave;
            }
        }

        bool IViewDefinition.Clear
        {
            get
            {
                return Clear;
            }
        }
    }
}
