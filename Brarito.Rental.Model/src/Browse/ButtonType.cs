/*
 * Declares an enum type in the browse namespace with no named members.
 */
namespace Brarito.Rental.Model.Browse
{
	public enum ButtonType
	{
		
	}
}
