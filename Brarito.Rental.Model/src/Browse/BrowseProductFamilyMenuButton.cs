using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Browse
{
	/// <summary>
	/// Switches browse to another product family.
	/// </summary>
	public class BrowseProductFamilyMenuButton : BrowseMenuButton
	{
		public TitleFamily FilterValue { get; set; }
		public ArrowDirection ArrowDirection { get; set; }
	}

	public enum ArrowDirection
	{
		Left,
		Right
	}
}
