namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// Product family of a format (see TitleTypeExtensions.ToFamily). Movies, Games and UNDEFINED
	/// are other names the callers use for Movie, Game and Undefined.
	/// </summary>
	public enum TitleFamily
	{
		Unknown,
		Undefined,
		None,
		Movie,
		Game,
		All,
		AllTitles,
		Any,
		BlueRay,
		Bundle,
		DVD,
		HOME,
		NewRelease,
		NoRestriction,
		Retail,
		SWAP,
		Standard,
		Subscription,
		Title,
		Video,
		Movies = Movie,
		Games = Game,
		UNDEFINED = Undefined
	}
}
