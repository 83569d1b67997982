/*
 * Format enum whose members carry two attributes that are read by reflection. ToFamily turns the
 * TitleFamily attribute into the format's family and gives Unknown when the attribute is absent.
 * GetDisplayName and TitleTypeProperties use the Display Name as the shown name and fall back to
 * the member's own name.
 */
using System.ComponentModel.DataAnnotations;

namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// Product format. The value is the product type id of the catalogue (see
	/// TitleProduct.GetTitleTypeFromProductTypeId). The names after the first block are other
	/// spellings the callers use for the same formats; they carry the same attributes, so a
	/// lookup by whichever name ToString gives finds them.
	/// </summary>
	public enum TitleType
	{
		/// <summary>
		/// None and every other member without TitleFamily, such as All, Bundle or Merchandise, map
		/// to TitleFamily.Unknown through ToFamily.
		/// </summary>
		None = 0,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "DVD")] DVD = 1,
		/// <summary>
		/// Game has a family but no Display attribute, so its shown name is simply "Game".
		/// </summary>
		[TitleFamily(TitleFamily.Game)] Game = 2,
		All = 3,
		Any = 4,
		Blackcode = 5,
		/// <summary>
		/// Example: for BluRay, ToFamily finds TitleFamily(Movie) and returns Movie, GetDisplayName
		/// gives "Blu-ray", and TitleTypeProperties pairs it with the "bluray_tm" resource.
		/// </summary>
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Blu-ray")] BluRay = 6,
		Both = 7,
		[TitleFamily(TitleFamily.Game)] BraritoEGames = 8,
		Bundle = 9,
		Cart = 10,
		Curbside = 11,
		Debug = 12,
		DigitalDogs = 13,
		EarAudio = 14,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] FourKUhd = 15,
		/// <summary>
		/// Despite its name, this member belongs to the Game family.
		/// </summary>
		[TitleFamily(TitleFamily.Game)] Game_Bluray_Combo = 16,
		/// <summary>
		/// 17 is skipped here because DigitalCode, declared further down, holds it.
		/// </summary>
		General = 18,
		/// <summary>
		/// MediaMovieUhd and UltraHD_V_And_Ultraviolet have their own values, not FourKUhd's, and
		/// no Display attribute, so they show as their member names.
		/// </summary>
		[TitleFamily(TitleFamily.Movie)] MediaMovieUhd = 19,
		Merchandise = 20,
		[TitleFamily(TitleFamily.Movie)] Movie = 21,
		[TitleFamily(TitleFamily.Game)] NintendoSwitch = 22,
		NonMedia = 23,
		NotSpecified = 24,
		[TitleFamily(TitleFamily.Game)] PS3 = 25,
		[TitleFamily(TitleFamily.Game)] PS4 = 26,
		SellFulfillment = 27,
		[TitleFamily(TitleFamily.Movie)] UltraHD_V_And_Ultraviolet = 28,
		Undefined = 29,
		Unknown = 30,
		[TitleFamily(TitleFamily.Movie)] VHS = 31,
		WebCredit = 32,
		[TitleFamily(TitleFamily.Game)] Wii = 33,
		[TitleFamily(TitleFamily.Game)] WiiU = 34,
		[TitleFamily(TitleFamily.Game)] Xbox360 = 35,
		[TitleFamily(TitleFamily.Game)] XboxOne = 36,
		/// <summary>
		/// Values are set explicitly, so declaring DigitalCode after XboxOne still gives it 17.
		/// </summary>
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Digital Code")] DigitalCode = 17,
		/// <summary>
		/// TitleTypeProperties.Properties applies Distinct to the values, so aliases such as these
		/// add no dictionary entries of their own.
		/// </summary>
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Blu-ray")] BD = BluRay,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Blu-ray")] Blu_ray = BluRay,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Blu-ray")] BLURAY = BluRay,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Blu-ray")] BRD = BluRay,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "DVD")] Dvd = DVD,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Digital Code")] DCOD = DigitalCode,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "Digital Code")] Digital = DigitalCode,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] _4K_HD = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] _4kUHD = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] BLURAY4K = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] FourK = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] FOURK = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] FourKBluRay = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] FourKuhd = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] UHD = FourKUhd,
		[TitleFamily(TitleFamily.Movie)][Display(Name = "4K UHD")] Uhd = FourKUhd,
		[TitleFamily(TitleFamily.Game)] Nintendo_Switch = NintendoSwitch,
		[TitleFamily(TitleFamily.Game)] Switch = NintendoSwitch,
		/// <summary>
		/// Like Unknown, UNKNOWN has no TitleFamily, so ToFamily gives Unknown under either name.
		/// </summary>
		UNKNOWN = Unknown,
		/// <summary>
		/// Game360 and GameXboxOne share the Xbox360 and XboxOne values and repeat their Game
		/// family.
		/// </summary>
		[TitleFamily(TitleFamily.Game)] Game360 = Xbox360,
		[TitleFamily(TitleFamily.Game)] GameXboxOne = XboxOne
	}
}
