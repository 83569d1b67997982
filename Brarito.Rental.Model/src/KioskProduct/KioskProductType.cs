/*
 * Kinds of kiosk products; None is zero, so an IKioskProduct whose type was never set reports
 * None.
 */
namespace Brarito.Rental.Model.KioskProduct
{
	public enum KioskProductType
	{
		None,
		BraritoPlusSubscription,
		Collection,
		Game,
		InnerPackSim,
		KioskTitle,
		KioskTrailerTitle,
		MDVProduct,
		Mdv,
		Movie,
		NewGameRelease,
		NotForSale,
		OatsMovie,
		OatsNewGameRelease,
		Subscription,
		Title,
		TitleProduct,
		TitleRollup
	}
}
