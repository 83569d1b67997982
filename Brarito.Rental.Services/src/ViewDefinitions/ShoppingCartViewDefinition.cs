/*
 * Registers the shopping cart view, binds it to the ShoppingCartView control, and runs
 * ShoppingCartViewController.ConfigureShoppingCartView on entry.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "shopping_cart_view")]
    public class ShoppingCartViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public ShoppingCartViewDefinition()
        {
            this.ViewName = "shopping_cart_view";
            this.ActiveFlag = true;
            this.ControlName = "ShoppingCartView";
            // Only OnEnter is assigned. This constructor sets no leave handler, and the frame
            // parameter is not read.
            this.OnEnter = viewFrameInstance => ShoppingCartViewController.ConfigureShoppingCartView();
        }
    }
}
