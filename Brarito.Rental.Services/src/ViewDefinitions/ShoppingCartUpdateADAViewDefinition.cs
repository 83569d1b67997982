/*
 * Registers the shopping-cart update ADA view and binds it to the ShoppingCartUpdateADAView
 * control. Entry and exit are handled by ShoppingCartUpdateADAViewController methods that take no
 * arguments.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "shopping_cart_update_ada_view")]
    public class ShoppingCartUpdateADAViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public ShoppingCartUpdateADAViewDefinition()
        {
            this.ViewName = "shopping_cart_update_ada_view";
            this.ActiveFlag = true;
            // Of the definitions in these files, this is the only one that sets Clear, and it
            // turns it off.
            this.Clear = false;
            this.ControlName = "ShoppingCartUpdateADAView";
            this.OnEnter = viewFrameInstance => ShoppingCartUpdateADAViewController.ConfigureView();
            // The leave handler also ignores the frame, so nothing from the frame reaches the
            // controller in either direction.
            this.OnLeave = viewFrameInstance => ShoppingCartUpdateADAViewController.LeaveView();
        }
    }
}
