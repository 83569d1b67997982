/*
 * The upsell paths an IUpsellItem's TypeId can name.
 */
namespace Brarito.Rental.Model.ShoppingCart
{
	public enum UpsellItemType
	{
		UpsellBluRayToUhd,
		UpsellUhdToUltraVAndUltraV
	}
}
