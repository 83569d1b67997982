/*
 * Registers the reservation details view, passing the frame's parameter to the controller as a
 * plain Action delegate, and calls a leave hook on exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using System;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "reservation_details_view")]
    public class ReservationDetailsViewDefinition : BaseViewDefinition
    {
        public ReservationDetailsViewDefinition()
        {
            ViewName = "reservation_details_view";
            ActiveFlag = true;
            ControlName = "ReservationDetailsView";
            // Only an Action gets through: a parameter of any other type arrives as null, and a
            // null frame throws.
            OnEnter = viewFrameInstance => ReservationDetailsViewController.ConfigureView(viewFrameInstance.Parameter as Action);
            OnLeave = viewFrameInstance => ReservationDetailsViewController.LeaveView();

        }
    }
}
