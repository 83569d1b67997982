/*
 * The Item_Type of an IOptInItem; Unknown is the zero default.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum KioskOptIntItemType
	{
		Unknown,
		Custom,
		Email,
		Product,
		SMS
	}
}
