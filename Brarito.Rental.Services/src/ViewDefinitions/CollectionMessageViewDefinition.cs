/*
 * Registers "collection_message_view" with the CollectionMessageView control, leaving Clear false
 * and setting no enter or leave handlers.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "collection_message_view")]
    public class CollectionMessageViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public CollectionMessageViewDefinition()
        {
            this.ViewName = "collection_message_view";
            this.ActiveFlag = true;
            this.ControlName = "CollectionMessageView";
            this.Clear = false;
        }
    }
}
