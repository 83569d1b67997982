/*
 * Registers the field maintenance main menu view under its view name and control name, marked
 * active. Entering the view calls MainMenuViewController.ConfigureView and ignores the view frame
 * instance it is given.
 */
using Brarito.FMA.Controllers;
using Brarito.FMA.Views;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.FMA.ViewDefinitions
{
    /// <summary>
    /// The field maintenance menu, which closing a planogram unwinds to.
    /// </summary>
    [ViewDefinition(ViewName = Constants.ViewNames.MainMenuView)]
    public class MainMenuViewDefinition : BaseViewDefinition
    {
        public MainMenuViewDefinition()
        {
            this.ViewName = Constants.ViewNames.MainMenuView;
            this.ActiveFlag = true;
            this.ControlName = Constants.ControlNames.MainMenuView;
            this.OnEnter = viewFrameInstance => MainMenuViewController.ConfigureView();
        }
    }
}
