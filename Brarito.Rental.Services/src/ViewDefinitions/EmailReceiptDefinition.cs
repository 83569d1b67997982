/*
 * Registers the email-receipt screen, bound to the EmailReceiptView control. SimpleViewController
 * handles both entry and exit: it gets a typed EmailReceiptInfo on entry and the raw frame on
 * exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "email_receipt_view")]
    public class EmailReceiptDefinition : BaseViewDefinition, IViewDefinition
    {
        public EmailReceiptDefinition()
        {
            ViewName = "email_receipt_view";
            ActiveFlag = true;
            ControlName = "EmailReceiptView";
            // A null frame, or a Parameter that is not an EmailReceiptInfo, reaches the controller
            // as null.
            OnEnter = viewFrameInstance=> SimpleViewController.ConfigureEmailReceiptView(viewFrameInstance?.Parameter as EmailReceiptInfo);
            // Unlike the other hooks, this passes the whole frame instance, unconverted, so the
            // controller must cope with it being null.
            OnLeave = viewFrameInstance => SimpleViewController.OnLeaveEmailReceiptView(viewFrameInstance);
        }

        string IViewDefinition.ViewName => ViewName;

        bool IViewDefinition.ActiveFlag => ActiveFlag;

        bool IViewDefinition.IsStartOverView => IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => IsMaintenanceModeView;

        string IViewDefinition.ControlName => ControlName;

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter => OnEnter;

        System.Action<IViewFrameInstance> IViewDefinition.OnLeave => OnLeave;

        /// <summary>
        /// Clear is not assigned in this constructor, so this returns the base value.
        /// </summary>
        bool IViewDefinition.Clear => Clear;
    }
}
