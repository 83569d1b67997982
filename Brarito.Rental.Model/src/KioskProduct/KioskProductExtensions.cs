using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Brarito.Rental.Model.KioskProduct
{
	public static class KioskProductExtensions
	{
		/// <summary>
		/// The family named by the member's TitleFamily attribute, Unknown when it has none.
		/// </summary>
		public static TitleFamily ToFamily(this TitleType titleType)
		{
			return typeof(TitleType).GetMember(titleType.ToString()).FirstOrDefault()?.GetCustomAttribute<TitleFamilyAttribute>(false)?.TitleFamily ?? TitleFamily.Unknown;
		}

		/// <summary>
		/// The MPAA rating a rating compares as: G, PG, PG13 and R are themselves, every other
		/// rating is Unknown.
		/// </summary>
		public static Ratings GetMPAARatingEquivalent(this Ratings rating)
		{
			switch (rating)
			{
				case Ratings.G:
				case Ratings.PG:
				case Ratings.PG13:
				case Ratings.R:
					return rating;
				default:
					return Ratings.Unknown;
			}
		}

		/// <summary>
		/// The Name of the member's Display attribute, else the member's name.
		/// </summary>
		public static string GetDisplayName(this Enum value)
		{
			return GetDisplay(value)?.GetName() ?? value.ToString();
		}

		/// <summary>
		/// The Description of the member's Display attribute, else its display name.
		/// </summary>
		public static string GetDisplayDescription(this Enum value)
		{
			return GetDisplay(value)?.GetDescription() ?? value.GetDisplayName();
		}

		private static DisplayAttribute GetDisplay(Enum value)
		{
			return value.GetType().GetMember(value.ToString()).FirstOrDefault()?.GetCustomAttribute<DisplayAttribute>(false);
		}
	}
}
