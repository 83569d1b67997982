/*
 * The banner kinds a product tile can show, one banner each.
 */
namespace Brarito.Rental.Model.Browse
{
	public enum BannerType
	{
		None,
		BluRay,
		BonusMDV,
		BraritoPlus,
		ComingSoon,
		DVD,
		Digital,
		InStore,
		Update
	}
}
