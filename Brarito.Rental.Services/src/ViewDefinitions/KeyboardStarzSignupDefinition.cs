/*
 * Registers the keyboard view whose name StarzSignupService passes as KeyboardViewName. Entering
 * and leaving hand the frame's parameter, or null when the frame is null, to
 * KeyboardViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "keyboard_starz_signup_view")]
    public class KeyboardStarzSignupDefinition : BaseViewDefinition, IViewDefinition
    {
        public KeyboardStarzSignupDefinition()
        {
            ViewName = "keyboard_starz_signup_view";
            ActiveFlag = true;
            ControlName = "KeyboardStarzSignupView";
            OnEnter = viewFrameInstance => KeyboardViewController.ConfigureView(viewFrameInstance?.Parameter);
            OnLeave = viewFrameInstance => KeyboardViewController.ClosingView(viewFrameInstance?.Parameter);
        }
    }
}
