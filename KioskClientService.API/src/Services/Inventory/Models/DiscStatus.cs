/*
 * Marks a disc as either In or Removed.
 */
namespace KioskClientService.API.Services.Inventory.Models
{
    public enum DiscStatus
    {
        In,
        Removed
    }
}
