/*
 * Registers the FMA popup message view with its control and leaves Clear false. On entry it hands
 * the frame's parameter to the controller, which expects a PopupMessageViewParameters.
 */
using Brarito.FMA.Controllers;
using Brarito.FMA.Views;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Services;
using System.Windows;

namespace Brarito.FMA.ViewDefinitions
{
    [ViewDefinition(ViewName = Constants.ViewNames.FmaPopupMessageView)]
    public class PopupMessageViewDefinition : BaseViewDefinition
    {
        public PopupMessageViewDefinition()
        {
            this.ViewName = Constants.ViewNames.FmaPopupMessageView;
            this.ActiveFlag = true;
            this.ControlName = Constants.ControlNames.FmaPopupMessageView;
            this.Clear = false;

            this.OnEnter = viewFrameInstance =>
            {
                // A missing frame or a parameter of another type gives null here.
                var parameters = viewFrameInstance?.Parameter as PopupMessageViewParameters;
                
                PopupMessageViewController.ConfigureView(parameters);
            };
        }
    }
}
