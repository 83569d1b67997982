/*
 * A browse menu button type that adds no behaviour to BrowseMenuButton.
 */
using Brarito.Rental.Model.Analytics;

namespace Brarito.Rental.Model.Browse
{
	public class BrowseCollectionsMenuButton : BrowseMenuButton
	{
		public BrowseCollectionsMenuButton() : base()
		{
		
		}
	}
}
