/*
 * A browse menu button type that adds no members to BrowseMenuButton.
 */
namespace Brarito.Rental.Model.Browse
{
	public class SignOutMenuButton : BrowseMenuButton
	{
	}
}
