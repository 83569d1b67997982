/*
 * Genre members; GenresProperties builds each shown description from the member's name, so
 * renaming a member changes its text.
 */
namespace Brarito.Rental.Model.KioskProduct
{
	public enum Genres
	{
		Action,
		ActionAdventure,
		ActionAndAdventure,
		ActionDrama,
		Anime,
		Comedy,
		ComedyFamilyAnimation,
		Documentary,
		Drama,
		Family,
		Horror,
		Kids,
		Musical,
		NewReleases,
		Popular,
		Sci_Fi_Fantasy,
		SelfHelp,
		Thriller,
		Top20Movies,
		TvShow
	}
}
