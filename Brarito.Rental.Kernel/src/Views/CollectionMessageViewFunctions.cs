/*
 * Registers a kernel function, kernel.check_collections_popup, that hands its reason string to the
 * collection message view controller.
 */
namespace Brarito.Rental.Kernel.Views
{
    using KioskEngine.ComponentModel;
    using Services.Controllers;

    public class CollectionMessageViewFunctions
    {
        [KernelFunction(Name = "kernel.check_collections_popup")]
        internal static void CheckCollectionsPopup(string reason)
        {
            // The reason is passed on unchecked, so null or empty values reach the controller as
            // given.
            CollectionMessageViewController.CheckCollectionsPopup(reason);
        }
    }
}
